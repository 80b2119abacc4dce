// ISingleton: marks the Singleton<T> objects (EventManager accepts them as listeners).
public interface ISingleton
{
}
