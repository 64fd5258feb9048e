/*
 * Loads card drop rows and groups them by group ID. The table sends each parsed row to ParseRow,
 * which builds a CardDropInfo from the row and appends it to the list for that group, creating the
 * list on the group's first row. Rows stay in file order within each group.
 */
using System.Collections.Generic;
using GLib;
using Game;

namespace Game
{
	public sealed class CardDropInfo : GUtEntry
	{
		public static int TOTAL_CHANCE = 1000;

		public CardDropInfo ()
		{
		}

		public override void Serialize( string[] row )
		{
			// Starting at -1 lets each pre-increment read the next column: group ID from column 0,
			// then card info ID, level and drop chance, each with 0 passed as the default.
			int fieldID = -1;
			m_GroupID = _ToInt32( row, ++fieldID, 0);
			m_CardInfoID = _ToInt32( row, ++fieldID, 0);
			m_Level = _ToInt32( row, ++fieldID, 0);
			m_DropChance = _ToInt32( row, ++fieldID, 0);
		}

		public int m_GroupID;
		public int m_DropChance;
		public int m_CardInfoID;
		public int m_Level;
	}

	public sealed class CardDropTable : GUtTable
	{
		public CardDropTable( string fn ) : base( fn ) 
		{
			OnEntryUpdate = this.ParseRow;
		}


		private bool ParseRow( string[] row)
		{
			// The dictionary key is read from column 0, the same column Serialize stores in
			// m_GroupID, so a row's key and its entry's group ID come from the same cell.
			int groupID = GUtTable.ReadInt32( row[0], 0 );
			if (m_Data.ContainsKey( groupID ) )
			{
				var newCardDropInfo = new CardDropInfo();
				newCardDropInfo.Serialize( row );
				m_Data[groupID].Add( newCardDropInfo );				
			} 
			else
			{
				var newCardDropInfoList = new List<CardDropInfo>();
				var newCardInfoList = new CardDropInfo();
				newCardInfoList.Serialize( row );
				newCardDropInfoList.Add( newCardInfoList );
				m_Data.Add( groupID, newCardDropInfoList );
			}	

			return true;
		}


		public Dictionary<int, List<CardDropInfo>> Data { get { return m_Data;} }

		private Dictionary<int, List<CardDropInfo>> m_Data = new Dictionary<int, List<CardDropInfo> >();
	}
}
