/*
 * Holds pyroblast entries by ID. _MakeEntry returns null for a key that is already present;
 * otherwise it registers a new empty entry and returns it for the base table to fill.
 */
using System.Collections.Generic;

public class PyroblastTable : GUtTable
{
	public Dictionary<int,PyroblastEntry> m_mapEntry=new Dictionary<int, PyroblastEntry>();
	
	public PyroblastTable ( string fn ) : base(fn)
	{ 

	}

	override protected GUtEntry _MakeEntry ( int iKey )
	{

		if ( m_mapEntry.ContainsKey(iKey) )//重复主键
			return ( null );

		PyroblastEntry e=new PyroblastEntry();
		m_mapEntry.Add ( iKey, e );
		return ( e );
	}

	public Dictionary<int,PyroblastEntry> Data
	{
		get { return ( m_mapEntry ); }
	}

}
