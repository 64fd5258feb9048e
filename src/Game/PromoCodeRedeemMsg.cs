/*
 * Sends a promo code to "promo/redeemReward" under the key "promotecode". The server's "result"
 * integer is stored raw in m_iResult, with no enum mapping.
 */
using Game;

namespace Game
{
	public class PromoCodeRedeemMsg : WebMsg {
    public string	m_sPromoCode=string.Empty;
	public int		m_iResult;
    
    public PromoCodeRedeemMsg() : base("promo/redeemReward")  {}
    
    public override bool Serialize(GLib.GUtJsSerializer serializer)
    {
       	if (serializer.WriteMode)
			{		
               serializer.Serialize("promotecode", ref m_sPromoCode); 
			}
			else
			{
               serializer.Serialize("result", ref m_iResult); 
			}	
			
         return true;
      }
    
   }
}
