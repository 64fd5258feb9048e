/*
 * Reads two-column rows of group ID and mapping ID into a flat list in file order. Unlike the
 * grouped tables, it keeps rows with the same group ID as separate entries and builds no lookup.
 */
using System.Collections.Generic;
using GLib;
using Game;

namespace Game
{
	public sealed class LevelMappingInfo : GUtEntry
	{
		public LevelMappingInfo () 
		{
		}

		public override void Serialize( string[] row )
		{
			int fieldID = -1;
			// Column 0 is the group ID and column 1 the mapping ID, both with 0 passed as the
			// default.
			m_GroupID = _ToInt32( row, ++fieldID, 0);
			m_MappingID = _ToInt32( row, ++fieldID, 0);
		}

		public int m_GroupID;
		public int m_MappingID;
	}

	public sealed class LevelMappingTable : GUtTable
	{
		public LevelMappingTable(string fn ) : base(fn)
		{
			OnEntryUpdate = this.ParseRow;
		}

		private bool ParseRow( string[] row )
		{
			var newInfo = new LevelMappingInfo();
			newInfo.Serialize( row );
			m_Data.Add( newInfo );
			return true;
		}

		public List<LevelMappingInfo> Data { get { return m_Data; } }

		private List<LevelMappingInfo> m_Data = new List<LevelMappingInfo>();
	}
}
