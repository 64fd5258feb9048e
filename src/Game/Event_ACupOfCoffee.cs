/*
 * Holds two messages with empty request bodies. One asks "activity/event_acupofcoffee" for an
 * enabled flag. The other calls "activity/receive_acupofcoffee" and reads back a string. Both do
 * their work only in the read branch of Serialize.
 */
using GLib;

namespace Game
{
    public class Event_ACupOfCoffee : WebMsg
    {
		public bool EventEnable; 
        public Event_ACupOfCoffee() : base("activity/event_acupofcoffee") { }
        
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
				serializer.Serialize("eventEnable", ref EventEnable); 
            }
            return true;
        }
    }

	
    public class Receive_ACupOfCoffee : WebMsg
    {
		/// <summary>
		/// Filled from the reply key "resultURl", with that exact casing.
		/// </summary>
		public string  ResultURl=string.Empty; 
        public Receive_ACupOfCoffee() : base("activity/receive_acupofcoffee") { }
        
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
				serializer.Serialize("resultURl", ref ResultURl); 
            }
            return true;
        }
    }	
}
