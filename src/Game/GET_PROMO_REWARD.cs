/*
 * Claims a promo reward for one activity id and maps the server's integer result onto
 * eActivityReward.
 */
using GLib;
using Game;

namespace Game
{
	public class GetPromoReward : WebMsg {
    public enum eActivityReward
	{
		  Succeed=0,
		  Already=1,
		  Expired=2,
		  NoActivity=3,
	}
	public string				m_sActivityID=string.Empty;
	public eActivityReward 	eResult = eActivityReward.NoActivity;
    
    public GetPromoReward() : base("promo/getPromoReward")  {}
    
    public override bool Serialize(GLib.GUtJsSerializer serializer)
    {
       	if (serializer.WriteMode)
			{		
               serializer.Serialize("activityID", ref m_sActivityID); 
			}
			else
			{
				// If Serialize leaves iResult untouched, eResult becomes NoActivity. An integer
				// outside 0 to 3 is still cast and yields an unnamed enum value.
				int iResult=(int)eActivityReward.NoActivity;
               serializer.Serialize("result", ref iResult); 
					  eResult=(eActivityReward)iResult;
			}	
			
         return true;
      }
    
   }

	
}
