/*
 * Keeps one RoundInfo per integer key. _MakeEntry creates the entry and registers it in m_Data.
 * For a key already present it returns null and leaves the existing entry in place.
 */
using System.Collections.Generic;
using GLib;

namespace Game
{
	public class RoundTable : GUtTable
	{
		public RoundTable(string fn) : base(fn) { }

		protected override GUtEntry _MakeEntry( int iKey )
		{
			if (m_Data.ContainsKey (iKey)) {
				return null;
			}
			RoundInfo info = new RoundInfo();
			m_Data.Add (iKey, info);
			return info;
		}

		public Dictionary<int, RoundInfo> Data { get { return m_Data;} }

		private Dictionary<int,RoundInfo> m_Data = new Dictionary<int, RoundInfo>();
	}
}
