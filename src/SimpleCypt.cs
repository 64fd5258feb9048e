/*
 * Masks an int by XORing each of its four bytes with (key + index) % 255. Cypt and Decypt are the
 * same operation, so a masked value comes back only if RefreshKey has not run in between.
 */
using UnityEngine;
using System.Text;

public class SimpleCypt
{
	static char key = 'u';

	public static void RefreshKey()
	{
		key = System.Convert.ToChar(Random.Range(1, 256));
	}
	
	public static int Cypt(int ori_val)
	{
		byte[] byte_ary = System.BitConverter.GetBytes(ori_val);
		for(int index = 0; index < byte_ary.Length; index++)
		{
			byte ori_byte = byte_ary[index];
			byte_ary[index] = (byte)(ori_byte ^ ((key + index) % 255));
		}
		return System.BitConverter.ToInt32(byte_ary, 0);
	}
	
	public static int Decypt(int cypt_val)
	{
		byte[] byte_ary = System.BitConverter.GetBytes(cypt_val);
		for(int index = 0; index < byte_ary.Length; index++)
		{
			byte ori_byte = byte_ary[index];
			byte_ary[index] = (byte)(ori_byte ^ ((key + index) % 255));
		}
		return System.BitConverter.ToInt32(byte_ary, 0);
	}
}
