/*
 * Sends an activity name to "promo/getPromoteCode" and reads the code from the reply's "promocode"
 * key.
 */
using Game;

namespace Game
{
	public class GetPromoCodeMsg : WebMsg {
    public string m_sPromoCode=string.Empty;
	public string m_sActivity=string.Empty;
    
    public GetPromoCodeMsg() : base("promo/getPromoteCode")  {}
    
    public override bool Serialize(GLib.GUtJsSerializer serializer)
    {
       	if (serializer.WriteMode)
			{		
				serializer.Serialize("activity", ref m_sActivity);  
			}
			else
			{
               serializer.Serialize("promocode", ref m_sPromoCode);  
			}	
			
         return true;
      }
    
   }
}
