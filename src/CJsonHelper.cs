/*
 * Pretty-prints JSON text. The input is first parsed and re-serialized with MiniJSON, and the
 * compact result is then scanned one character at a time. Line breaks and indentation go after
 * opening brackets, before closing brackets and after commas outside string literals. A quote flag
 * tracks whether the scan is inside a string literal; it toggles only on quotes that are not
 * escaped by a backslash. The depth argument caps how many nesting levels get their own lines;
 * deeper content stays inline, with a space after each comma.
 */
using System;
using MiniJSON;

	public class CJsonHelper
	{
		public CJsonHelper()
		{
			
		}

		/// <summary>
		/// Keeps the four-space indent string and lets callers limit only the depth.
		/// </summary>
		public static string FormatJson( string str, int depth )
		{
			return FormatJson( str, "    ", depth );
		}

		/// <summary>
		/// source: http://www.codeproject.com/Articles/20543/Pretty-Formatting-JSON-with-C
		/// </summary>
		/// <param name="str"></param>
		/// <param name="indentString"></param>
		/// <param name="depth"></param>
		/// <returns></returns>
		public static string FormatJson( string str, string indentString = "    ", int depth = int.MaxValue )
		{
			object json = Json.Deserialize( str );
			// Text that MiniJSON cannot turn into a value comes back unchanged; a null result
			// passes only when the input really is the literal null.
			if ( json == null && str.Trim() != "null" ) {
				return str;
			}
			// Re-serializing gives compact output, so the scan below works from a known layout
			// whatever spacing the input had.
			str = Json.Serialize( json );

			int indentation = 0;
			bool quoted = false;
			var sb = new System.Text.StringBuilder();
			for ( int i = 0; i < str.Length; i++ ) {
				char ch = str[i];
				switch ( ch ) {
					case '{':
					case '[':
						sb.Append( ch );
						char nextChar = ( i + 1 < str.Length ) ? str[i + 1] : '\0';
						// Empty containers such as {} or [] stay on one line, because nothing is
						// added when the next character closes them.
						if ( !quoted && nextChar != '}' && nextChar != ']' ) {
							// Example with depth 2: the outer { raises indentation to 1 and breaks
							// the line; a nested [ raises it to 2, which is not below 2, so that
							// array's items stay on one line with spaces after commas.
							if ( ++indentation < depth ) {
								_AppendIndent( sb, indentation, indentString );
							}
						}
						break;
					case '}':
					case ']':
						char prevChar = ( i - 1 >= 0 ) ? str[i - 1] : '\0';
						if ( !quoted && prevChar != '{' && prevChar != '[' ) {
							// The post-decrement tests the level before leaving it, which mirrors
							// the pre-increment on open; the count stays balanced even when no
							// line break is written.
							if ( indentation-- < depth ) {
								_AppendIndent( sb, indentation, indentString );
							}
						}				
						sb.Append( ch );
						break;
					case '"':
						sb.Append( ch );
						bool escaped = false;
						int index = i;
						// Counts the backslashes directly before the quote; an odd count means the
						// quote is escaped and does not toggle the string state.
						while ( index > 0 && str[--index] == '\\' )
							escaped = !escaped;
						if ( !escaped )
							quoted = !quoted;
						break;
					case ',':
						sb.Append( ch );
						if ( !quoted ) {
							if ( indentation < depth ) {
								_AppendIndent( sb, indentation, indentString );
							} else {
								sb.Append( " " );
							}
						}
						break;
					case ':':
						sb.Append( ch );
						if ( !quoted ) {
							sb.Append( indentation < depth ? " " : string.Empty );
						}
						break;
					case '\\':
						// A backslash starts an escape only when an even number of backslashes
						// precedes it.
						bool escapedUnicodeEscape = true;
						int j = i;
						while ( j > 0 && str[--j] == '\\' )
							escapedUnicodeEscape = !escapedUnicodeEscape;
						if ( escapedUnicodeEscape ) {
							int ni = i + 5; // \u+4 format
							if ( ni < str.Length && str[i+1] == 'u' ) {
								var them = new System.Text.StringBuilder();

								i += 2;
								for ( ; i <= ni; ++i )
									them.Append( str[i] );
								i = ni;

								sb.Append( (char)Convert.ToInt32( them.ToString(), 16 ) );
							} else {
								sb.Append( ch );
							}
						} else {
							sb.Append( ch );
						}
						break;
					default:
						sb.Append( ch );
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Starts a new line unless newLine is false, then writes the indent string n times; an n
		/// of zero gives just the line break.
		/// </summary>
		private static void _AppendIndent( System.Text.StringBuilder sb, int n, string indentString, bool newLine = true )
		{
			if ( newLine ) {
				sb.AppendLine();
			}
			for ( int i = 0; i < n; ++i ) {
				sb.Append( indentString );
			}
		}
	}
