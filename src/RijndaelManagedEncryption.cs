using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Keeps a level's code encrypted in memory and checks the battle's cards against it. The server
/// sends the code with the level (level/enterLevel, pvp/enterPVPLevel, player/getInstance): the
/// cards the level was entered with, each as "cardID:infoID:level", separated by ',' in any order
/// (the card group's cards, and for PvE the helper's card when there is one).
/// </summary>
public static class RijndaelManagedEncryption
{
	/// <summary> Key and IV are made anew each run: the encrypted code never leaves memory. </summary>
	private static readonly RijndaelManaged m_Rijndael = _CreateRijndael();

	private static RijndaelManaged _CreateRijndael()
	{
		RijndaelManaged rijndael = new RijndaelManaged();
		rijndael.Mode = CipherMode.CBC;
		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.GenerateKey();
		rijndael.GenerateIV();
		return rijndael;
	}

	/// <summary>
	/// The code encrypted, as Base64 text.
	/// </summary>
	public static string GetEncryptStringByID( string id )
	{
		byte[] plain = Encoding.UTF8.GetBytes( id != null ? id : string.Empty );
		using ( ICryptoTransform encryptor = m_Rijndael.CreateEncryptor() ) {
			return Convert.ToBase64String( encryptor.TransformFinalBlock( plain, 0, plain.Length ) );
		}
	}

	/// <summary>
	/// True when the cards (nulls, the empty slots, left out) are exactly the ones the encrypted
	/// code lists, with the same card info and level; false for any other cards or a code that does
	/// not decrypt.
	/// </summary>
	public static bool ValidateCards( string code, List<Game.Card> cards )
	{
		if ( string.IsNullOrEmpty( code ) || cards == null ) {
			return false;
		}
		string plain;
		try {
			byte[] encrypted = Convert.FromBase64String( code );
			using ( ICryptoTransform decryptor = m_Rijndael.CreateDecryptor() ) {
				plain = Encoding.UTF8.GetString( decryptor.TransformFinalBlock( encrypted, 0, encrypted.Length ) );
			}
		} catch ( FormatException ) {
			return false;
		} catch ( CryptographicException ) {
			return false;
		}

		List<string> expected = new List<string>();
		foreach ( string entry in plain.Split( ',' ) ) {
			if ( entry.Trim().Length > 0 ) {
				expected.Add( entry.Trim() );
			}
		}
		List<string> actual = new List<string>();
		foreach ( Game.Card card in cards ) {
			if ( card != null ) {
				actual.Add( string.Format( "{0}:{1}:{2}", card.ID, card.InfoID, card.Level ) );
			}
		}
		if ( expected.Count != actual.Count ) {
			return false;
		}
		expected.Sort( StringComparer.Ordinal );
		actual.Sort( StringComparer.Ordinal );
		for ( int i = 0; i < expected.Count; i++ ) {
			if ( expected[i] != actual[i] ) {
				return false;
			}
		}
		return true;
	}
}
