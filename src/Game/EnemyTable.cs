/*
 * Loads enemy placement rows and groups every row that shares a group ID into one list, in file
 * order. EnemyTable sends each row to ParseRow, which serializes it into a new EnemyInfo and
 * appends it, creating the group's list on its first row. m_MonsterInfo is not read from the row,
 * so it stays null here until something else assigns it.
 */
using System.Collections.Generic;
using GLib;
using Game;

namespace Game
{
	public sealed class EnemyInfo : GUtEntry
	{
		public const int MAX_FORM_PARAM_NUM = 2;

		public EnemyInfo()
		{
			// The array is allocated here because Serialize writes into it by index and sizes its
			// loop by the array's length.
			m_FormParameters = new float[MAX_FORM_PARAM_NUM];
		}

		public override void Serialize( string[] row )
		{
			// Starts at -1 so the first pre-increment reads column 0 and each later read takes the
			// next column.
			int fieldID = -1;

			m_GroupID = _ToInt32(row, ++fieldID, 0);
			m_MonsterID = _ToInt32( row, ++fieldID, 0);
			m_Num = _ToInt32( row, ++fieldID, 0);
			m_AI = _ToInt32( row, ++fieldID, 0);
			m_PlaceID = _ToInt32( row, ++fieldID, 0);
			m_Face = _ToFloat( row, ++fieldID, 0.0f);
			m_FormType = _ToInt32( row, ++fieldID, 0);
			// The column layout depends on MAX_FORM_PARAM_NUM. With 2 form parameters they fill
			// columns 7 and 8, and m_ForceAppearing is read from column 9 through to m_ReportType
			// at 13. Changing the constant shifts every later column.
			for (int i=0; i<m_FormParameters.Length; ++i)
			{				
				m_FormParameters[i] = _ToFloat( row, ++fieldID, 0.0f);
			}
			m_ForceAppearing = _ToInt32( row, ++fieldID, 0);
			m_SceneObjType = _ToInt32( row, ++fieldID, 0);
			m_Boss = _ToInt32( row, ++fieldID, 0);
			m_Name_UIContentID = _ToInt32( row, ++fieldID, 0);
			m_ReportType = _ToInt32( row, ++fieldID, 0);
		}

		public int m_GroupID;
		public int m_MonsterID;
		public int m_Num;
		public int m_AI;
		public int m_PlaceID;
		public float m_Face;
		public int m_FormType;
		public float[] m_FormParameters;
		public int m_ForceAppearing;
		public int m_SceneObjType;
		public int m_Boss;
		public int m_Name_UIContentID;
		public int m_ReportType;

		public MonsterInfo m_MonsterInfo;
	}

	public class EnemyTable : GUtTable
	{
		public EnemyTable(string fn) : base(fn) 
		{
			OnEntryUpdate = this.ParseRow;
		}
		private bool ParseRow( string[] row)
		{
			// The key comes from column 0, the same cell Serialize stores in m_GroupID.
			int groupID = GUtTable.ReadInt32( row[0], 0 );
			if (m_Data.ContainsKey( groupID ) )
			{
				var newPlayerInfo = new EnemyInfo();
				newPlayerInfo.Serialize( row );
				m_Data[groupID].Add( newPlayerInfo );				
			} 
			else
			{
				var newPlayerInfoList = new List<EnemyInfo>();
				var newPlayerInfo = new EnemyInfo();
				newPlayerInfo.Serialize( row );
				newPlayerInfoList.Add( newPlayerInfo );
				m_Data.Add( groupID, newPlayerInfoList );
			}	

			return true;
		}

		public Dictionary<int, List<EnemyInfo>> Data { get { return m_Data;} }

		private Dictionary<int, List<EnemyInfo>> m_Data = new Dictionary<int, List<EnemyInfo> >();

	};
}
