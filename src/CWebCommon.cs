/*
 * Shared web helpers: a static cookie store keyed by host name, query-string parsing and building,
 * and a reachability check. The HTTP implementations call GetCookieHeader before sending and pass
 * response cookies back through SetCookies. Cookies are therefore shared by all requests to the
 * same host, whatever their path or port.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MiniJSON;
using UnityEngine;

public class CWebCommon
{
	/// <summary>
	/// Maps a URL's host to the cookies received from it; the map is static and shared
	/// process-wide.
	/// </summary>
	private static Dictionary<string, CookieCollection> m_mapCookies = new Dictionary<string,CookieCollection>();

	#region basic cookie
	public static void ClearCookies()
	{
		m_mapCookies.Clear();
	}

	public static CookieCollection GetCookies( string url )
	{
		try {
			// A URL that cannot be parsed is logged and treated as having no cookies.
			string hostname = new Uri( url ).Host;
			if ( m_mapCookies.ContainsKey( hostname ) ) {
				return m_mapCookies[hostname];
			}
		} catch ( System.Exception ex ) {
			Debug.LogException( ex );
		}
		return null;
	}

	public static string GetCookieHeader( string url )
	{
		CookieCollection cookies = GetCookies( url );
		if ( cookies != null ) {
			List<string> entries = new List<string>();
			foreach ( Cookie cookie in cookies ) {
				// Only name=value pairs are sent and cookie attributes are dropped; two cookies
				// a=1 and b=2 give "a=1; b=2".
				entries.Add( string.Format( "{0}={1}", cookie.Name, cookie.Value ) );
			}
			return string.Join( "; ", entries.ToArray() );
		}
		// With no stored cookies the result is the empty string, which callers check before adding
		// a Cookie header.
		return string.Empty;
	}

	public static void SetCookies( string url, CookieCollection cookie )
	{
		if ( cookie != null ) {
			string hostname = new Uri( url ).Host;
			if ( m_mapCookies.ContainsKey( hostname ) ) {
				m_mapCookies[hostname].Add( cookie );
			} else {
				// The first collection for a host is stored by reference, so later merges add into
				// the caller's object.
				m_mapCookies[hostname] = cookie;
			}
		}
	}

	public static void DelCookies( string url )
	{
		m_mapCookies.Remove( new Uri( url ).Host );
	}

	/// <param name="cookies"></param>
	/// <returns></returns>
	public static string CookesToJson( CookieCollection cookies )
	{
		Dictionary<string, string> dic = new Dictionary<string,string>();
		foreach ( Cookie cookie in cookies ) {
			// Values are URL-decoded; a later cookie with the same name overwrites an earlier one.
			dic[cookie.Name] = WWW.UnEscapeURL( cookie.Value );
		}
		return Json.Serialize( dic );
	}
	#endregion

	public static bool IsConnectedToInternet
	{
		get {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

    /// <summary>
    /// parse "http://0.0.0.0/show?arg1=value1&arg2=value2"
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
	public static Dictionary<string, string> ParseUrlQueryString( string url )
	{
		Dictionary<string, string> retMap = new Dictionary<string,string>();
		try {
			// Example: the query ?a=1&b=2 gives a→1 and b→2. Items without exactly one =, such as
			// flag or x=1=2, are skipped, and values are not URL-decoded.
			foreach( string item in new Uri( url ).Query.TrimStart( '?' ).Split( '&' ) )
			{
				string[] info = item.Split( '=' );
				if( info.Length == 2 ) {
					retMap[info[0]] = info[1];
				}
			}
		} catch ( System.Exception ex ) {
			// A malformed URL is only logged, and whatever was collected before the failure is
			// returned.
			Debug.Log( ex.Message );
		}
		return retMap;
	}

    public static string GetUrlQueryValue(string url , string key)
    {
        Dictionary<string, string> data = ParseUrlQueryString(url);
        // A missing key gives the empty string, not null.
        return data.ContainsKey(key) ? data[key] : string.Empty;
    }

	#region Build Query String

	/// <summary>
	/// from Dictionary<string, object> data
	/// </summary>
	/// <param name="data"></param>
	/// <returns>like xx=xx&xx=xx </returns>
	public static string BuildQueryString( Dictionary<string, object> data )
	{
		if ( data.Count == 0 ) {
			return string.Empty;
		}

		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		int i = 0;
		foreach ( var kvp in data ) {
			string value = kvp.Value is string ? kvp.Value as string : kvp.Value.ToString();
			
			// Values are URL-escaped but keys are not; counting entries leaves the & off the last
			// pair, so {a:1, b:2} gives a=1&b=2.
			builder.AppendFormat( ( ++i == data.Count ) ? "{0}={1}" : "{0}={1}&", kvp.Key, WWW.EscapeURL( value ) );
		}
		return builder.ToString();
	}

	#endregion
}
