using System;
using UnityEngine;

/// <summary>
/// The debug console's command line. A command is split at spaces and offered to each handler in
/// commandHandler in turn, until one returns true (it knew the command).
/// </summary>
public static class CommandLine
{
	/// <summary> Handles command[0] with its arguments; false when the command is not its own. </summary>
	public delegate bool Handler( string[] command );

	public static event Handler commandHandler;

	private static string m_Input = string.Empty;

	/// <summary>
	/// Draws the input line and its Run button (inside the caller's GUILayout area) and runs the line
	/// when the button is pressed.
	/// </summary>
	public static void OnGUI_Default()
	{
		GUILayout.BeginHorizontal();
		m_Input = GUILayout.TextField( m_Input );
		if ( GUILayout.Button( "Run", GUILayout.Width( 60 ) ) ) {
			_Execute( m_Input );
			m_Input = string.Empty;
		}
		GUILayout.EndHorizontal();
	}

	private static void _Execute( string line )
	{
		string[] command = line.Trim().Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
		if ( command.Length == 0 ) {
			return;
		}
		Debug.Log( "> " + line );
		if ( commandHandler != null ) {
			foreach ( Handler handler in commandHandler.GetInvocationList() ) {
				if ( handler( command ) ) {
					return;
				}
			}
		}
		Debug.Log( "Unknown command: " + command[0] );
	}
}
