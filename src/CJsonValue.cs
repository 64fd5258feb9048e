/*
 * Wraps a JSON document. The constructors and Parse keep the raw text and its MiniJSON object tree
 * side by side; ToString returns that text and PrettyPrint formats it through CJsonHelper. Lookups
 * by index or key go through GetList or GetMap, which fall back to shared empty collections when
 * the root is another kind. Because of that fallback, missing keys and out-of-range indexes read
 * as null. The typed Get overloads convert the value with Convert.ChangeType and return the type's
 * default when conversion fails.
 */
using System;
using MiniJSON;
using UnityEngine;

/// <summary>
/// JSON value wrapper.
/// 
/// EX. X value , Y URL
/// X.ToString () is Y.ToString ()
/// 
/// X["key1"] is Y["key1"]
/// X["key2"][0]["key3"] is Y["key2"][0]["key3"]
/// 
/// X.GetList() is Y.GetList()
/// X.GetMap() is Y.GetMap()
/// 
/// X.Get<int>( "key4" ) == Y.Get<int>( "key4" )
/// </summary>
public class CJsonValue
{
	private string json;
	private object jsonObj;

	public CJsonValue()
	{
		_Parse( "{}" );
	}

	public CJsonValue( string json )
	{
		_Parse( json );
	}

	public CJsonValue( object jsonObj )
	{
		// The object is serialized and then parsed again, so the wrapper holds a newly built tree
		// along with the matching text.
		_Parse( Json.Serialize( jsonObj ) );
	}

	/// <summary>
	/// GetList and GetMap return these when the root is another type; both are static and shared by
	/// every instance.
	/// </summary>
	static readonly System.Collections.Generic.List<object> defaultList = new System.Collections.Generic.List<object>();
	static readonly System.Collections.Generic.Dictionary<string, object> defaultMap = new System.Collections.Generic.Dictionary<string, object>();
	/// <summary>
	/// The static Parse reuses this shared instance, so each call replaces the content it held
	/// before.
	/// </summary>
	public static readonly CJsonValue Instance = new CJsonValue();

	public object this[int index] {
		get {
			return _GetValue( index );
		}
	}

	public object this[string key] {
		get {
			return _GetValue( key );
		}
	}

	/// <param name="json">{"r":"ok","rows":[["1","estate1",0,0],["2","...",0,0],...}}</param>
	public static CJsonValue Parse( string json )
	{
		// Returns the shared Instance after loading the new text into it, so a reference kept from
		// an earlier call sees the new content as well.
		return Instance._Parse( json );
	}

	private CJsonValue _Parse( string json )
	{
		// The text is stored even when parsing yields null; in that case every lookup uses the
		// empty defaults.
		this.jsonObj = Json.Deserialize( this.json = json );
		return this;
	}


	/// <summary>
	/// Determines whether the map contains the specified key.
	/// </summary>
	/// <returns><c>true</c> if the map contains specified key; otherwise, <c>false</c>.</returns>
	public bool Contains( string key )
	{
		var map = GetMap();
		return map.ContainsKey( key );
	}

	/// <summary>
	/// Like python default dictionary
	/// </summary>
	public T Get<T>( int index, T defaultValue )
	{
		object value = _GetValue( index );
		// A present value that fails to convert still yields default(T) from Cast; defaultValue is
		// returned only for a missing or JSON null value.
		return ( value == null ) ? defaultValue : Cast<T>( value );
	}
	
	public T Get<T>( int index )
	{
		return Cast<T>( _GetValue( index ) );
	}
	
	public object Get( int index )
	{
		return _GetValue( index );
	}
	
	/// <summary>
	/// Like python default dictionary
	/// </summary>
	public T Get<T>( string key, T defaultValue )
	{
		object value = _GetValue( key );
		return ( value == null ) ? defaultValue : Cast<T>( value );
	}

	public T Get<T>( string key )
	{
		return Cast<T>( _GetValue( key ) );
	}
	
	public object Get( string key )
	{
		return _GetValue( key );
	}

	public System.Collections.Generic.List<object> GetList()
	{
		return GetList( this.jsonObj );
	}

	public static System.Collections.Generic.List<object> GetList( object jsonObj )
	{
		// Only an exact List<object> counts as an array, which is the type MiniJSON builds for
		// JSON arrays.
		if ( jsonObj != null && jsonObj is System.Collections.Generic.List<object> ) {
			return jsonObj as System.Collections.Generic.List<object>;
		}
		return defaultList;
    }

	public System.Collections.Generic.Dictionary<string, object> GetMap()
	{
		return GetMap( this.jsonObj );
	}

	public static System.Collections.Generic.Dictionary<string, object> GetMap( object jsonObj )
	{
		if ( jsonObj != null && jsonObj is System.Collections.Generic.Dictionary<string, object> ) {
			return jsonObj as System.Collections.Generic.Dictionary<string, object>;
		}
		return defaultMap;
	}

	private object _GetValue( int index )
	{
		var list = GetList();
		// Indexes at or beyond Count give null.
		if ( index < list.Count ) {
			return list[index];
		}
		return null;
	}

	private object _GetValue( string key )
	{
		var map = GetMap();
		if ( map.ContainsKey( key ) ) {
			return map[key];
		}
		return null;
	}

	private T Cast<T>( object obj )
	{
		// Convert string to CSharp type.
		obj = ( obj == null && typeof( T ) == typeof( string ) ) ? string.Empty : obj;
		
		// source: http://stackoverflow.com/questions/5191138/how-to-cast-system-object-to-an-unknown-type-in-c-sharp
		try {
			// For example, a parsed long 5 read as int gives 5, and the string "12" read as int
			// gives 12; a nested map read as int cannot convert and falls back to default(T).
			return (T)Convert.ChangeType( obj, typeof( T ) );
		} catch {
			return default( T );
		}
	}

	public override string ToString()
	{
		// Returns the text exactly as given, not a re-serialized form.
		return json;
	}

	public string PrettyPrint()
	{
		return CJsonHelper.FormatJson( this.json, "    ", int.MaxValue );
	}
}
