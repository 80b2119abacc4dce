// JalveVia.Config: the name some callers use for the global Config; it adds nothing, so
// JalveVia.Config.Data is Config.Data.
namespace JalveVia
{
    public class Config : global::Config
    {
        protected Config()
        {
        }
    }
}
