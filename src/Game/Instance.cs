/*
 * Holds run-time state for one level instance: the PVP flag, level info ID, helper and gladiator
 * data, reward ratios and three drop lists. The constructor creates all three drop lists up front,
 * so the named drop properties can index them without null checks.
 */
using System.Collections.Generic;
using GLib;
using Game;

namespace Game
{

	public sealed class Instance
	{
		public bool m_PVP;
		public int m_InfoID;

		public List<List<DropInfo>> m_DropList;

		public string m_HelperID;
		public ContactInfo m_Helper;
		public Card m_HelpCard;

		public float m_expRatio;
		public float m_coinRatio;

		public int m_randomMobID;

		public string m_Code = string.Empty;
		public ContactInfo m_Gladiator;
		public string m_GladiatorID;
		public Card m_GladiatorCard;
		public List<Card> m_GladiatorEquis;
		public string m_PVPEventID;

		public Instance()
		{
			m_PVP = false;
			m_InfoID = 0;
			// Exactly three lists are created. MobDropList reads slot 0, ChestDropList slot 1 and
			// RandomMobDropList slot 2, so dropping a slot breaks the matching property.
			m_DropList = new List<List<DropInfo>>( 3 );

			for( int i = 0; i < 3; ++i )
			{
				m_DropList.Add( new List<DropInfo>() );
			}

			m_HelperID = string.Empty;
			m_HelpCard = null;
			m_expRatio = 0;
			m_coinRatio = 0;
			m_randomMobID = 0;
			m_Helper = null;
			m_Code = string.Empty;
			m_GladiatorID = string.Empty;
			m_PVPEventID = string.Empty;
		}

		public List<DropInfo> ChestDropList { get { return m_DropList[1]; } }
		public List<DropInfo> MobDropList { get { return m_DropList[0]; } }
		public List<DropInfo> RandomMobDropList { get { return m_DropList[2]; } }

		public bool InitializeStaticData()
		{
			return true;
		}

		public void Print()
		{
		}

		/// <summary>
		/// One dropped card: the round it drops in, its card ID and its card level.
		/// </summary>
		public sealed class DropInfo
		{
			public int m_RoundID;
			public int m_CardID;
			public int m_CardLv;

			public DropInfo()
			{
			}
		}
	}
}
