/*
 * Loads system mail templates keyed by ID. Each template has a sender, a title and six content
 * formats, one per attachment kind. _MakeEntry registers one entry per key and returns null for a
 * repeated key.
 */
using GLib;
using System.Collections.Generic;

namespace Game
{
	public class SystemMailInfo : GUtEntry
	{
		public SystemMailInfo()
		{
		}

		public override void Serialize( string[] row )
		{
			var fieldID = -1;
			m_ID = _ToInt32( row, ++fieldID, 0 );
			m_Sender = row[++fieldID]; 
			m_Title = row[++fieldID]; 

			// Columns 3 to 8 fill m_Formats[0] to m_Formats[5].
			for( var i = 1; i < 7; ++i )
			{
				m_Formats[i-1] = row[++fieldID];
			}
		}

		public string Sender  { get { return m_Sender; } }
		public string Title  { get { return m_Title; } }
		/// <summary>
		/// Kinds start at 1: kind 1 reads m_Formats[0] and kind 6 reads m_Formats[5].
		/// </summary>
		public string ContentFormat( AttachmentKind kind ) { return m_Formats[(int)kind-1]; }

		public int m_ID;
		private string m_Sender = string.Empty;
		public string m_Title = string.Empty;
		public string[] m_Formats = new string[ 6 ];
	}

	public class SystemMailInfoTable : GUtTable
	{

		public SystemMailInfoTable( string fn) : base( fn )
		{
			m_Data = new Dictionary<int, SystemMailInfo>();
		}
				
		protected override GUtEntry _MakeEntry( int iKey )
		{
			if (m_Data.ContainsKey( iKey ) ) {
				return null;
			}
			SystemMailInfo info = new SystemMailInfo();
			m_Data.Add( iKey, info );
			return info;
		}

		public Dictionary<int, SystemMailInfo> Data { get { return m_Data; } }

		private Dictionary<int, SystemMailInfo> m_Data;
	}
}
