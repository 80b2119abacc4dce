/*
 * Holds one event's signal together with the argument object sent with it.
 */
namespace IXNOLIO {
	public class EventObject {
		public EventSignal signal;
		public BaseObject arg;
		private EventObject(){}
		public EventObject(EventSignal signal, BaseObject arg)
		{
			this.signal = signal;
			this.arg = arg;
		}
	}
}
