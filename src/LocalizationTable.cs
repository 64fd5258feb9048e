/*
 * Maps text keys to translations per language. One row whose first cell is "Languges" lists the
 * language names. Every other row stores a key with its translations in the same column order.
 * Mapping returns the name unchanged when the language or the key is unknown.
 */
using System;
using System.Collections.Generic;
using GLib;

public class LocalizationTable : GUtTable
{
	string[]	languges;
	Dictionary<string,string[]> allMappingData = new Dictionary<string, string[]>();

	public LocalizationTable( string fn ) : base( fn )
	{
		OnEntryUpdate = this._ParseRow;
	}
	public LocalizationTable() : base( string.Empty )
	{
		OnEntryUpdate = this._ParseRow;
	}

	private bool _ParseRow( string[] row)
	{
		// Only the first such header row is taken. A later one is stored as an ordinary key.
		if(languges == null && row[0] == "Languges")
		{
			languges = new string[row.Length -1 ];
			Array.Copy(row,1,languges,0,row.Length -1 );
		}
		else
		{
			string[] translate = new string[row.Length-1];
			Array.Copy(row,1,translate,0,row.Length-1);
			// A repeated key replaces the earlier row's translations.
			allMappingData[row[0]] = translate;
		}
		return true;
	}

	public string Mapping(string languge,string name)
	{
		int index = this.FindIndex( languge );
		if(index == -1 )
			return name;

		string[] value = null;
		if( allMappingData.TryGetValue(name, out value) == false )
			return name;

		// The language's position in the header selects the matching translation column of the
		// key's row.
		return value[index];
	}
	public int FindIndex( string languge )
	{
		int index = -1;
		// A linear search that returns the first matching position, or -1 when none matches.
		for(int i = 0;i < languges.Length; ++i)
		{
			if(languges[i] == languge)
			{
				index = i;
				break;
			}
		}
		return index;
	}
}
