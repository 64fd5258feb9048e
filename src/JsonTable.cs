using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Requires the request jsons to have the leading row as column names
/// - column name1, 	column name2, ....
/// - value1, 			value2, .....
/// - value1, 			value2, .....
/// - ...,				...
/// </summary>
public class JsonTable
{
	private List<string> columnNames;
	private List<List<object>> rows;

	public JsonTable( string json )
	{
		// Input that is not a JSON array gives an empty table with Count 0.
		Parse( Json.Deserialize( json ) as List<object> );
	}

	public JsonTable( List<object> jsonObject )
	{
		Parse( jsonObject );
	}

	public int Count {
		get { return ( rows == null ) ? 0 : rows.Count; }
	}

	private void Parse( List<object> jsonObject )
	{
		columnNames = new List<string>();
		if ( jsonObject != null && jsonObject.Count > 0 && jsonObject[0] is System.Collections.IList ) {
			// Every header cell must be a string, or Cast throws when the list is built.
			columnNames = ( jsonObject[0] as System.Collections.IList ).Cast<string>().ToList();
			// Every data row must be an array, or the cast throws.
			rows = jsonObject.Skip( 1 ).Cast<List<object>>().ToList();
		}
	}

	public T Get<T>( int index, string key )
	{
		// An out-of-range index or an unknown column gives the default value ("" for string).
		if ( index >= 0 && index < Count && columnNames.Contains( key ) ) {
			// A row shorter than the header throws for columns past its end.
			return Cast<T>( rows[index][columnNames.IndexOf( key )] );
		}

		return Cast<T>(null);
	}

	private T Cast<T>( object obj )
	{
		// Convert string to CSharp type.
		obj = (obj == null && typeof(T) == typeof( string )) ? string.Empty : obj;

		// source: http://stackoverflow.com/questions/5191138/how-to-cast-system-object-to-an-unknown-type-in-c-sharp
		try {
			return (T)Convert.ChangeType( obj, typeof(T) );
		} catch {
			return default(T);
		}
	}
}
