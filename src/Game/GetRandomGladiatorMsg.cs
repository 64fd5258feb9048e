/*
 * Requests "pvp/getGladiator" with an empty body and builds a GladiatorInfo, exposed as Gladiator.
 */
using GLib;
using Game;

namespace Game
{
	public class GetRandomGladiatorMsg : WebMsg
	{
		GladiatorInfo m_Gladiator ;
		public GetRandomGladiatorMsg() : base("pvp/getGladiator") { }
		public GladiatorInfo Gladiator{get{return m_Gladiator;}}

		public override bool Serialize(GLib.GUtJsSerializer serializer)
		{
			if(serializer.WriteMode)
			{
			}
			else
			{
				m_Gladiator= new GladiatorInfo();
				// The reply root itself, not a nested key, is passed to SerializeFromJSON.
				m_Gladiator.SerializeFromJSON(serializer.JasonData);
			}
			return true;
		}

	}
}
