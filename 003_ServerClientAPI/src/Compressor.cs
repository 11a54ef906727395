/*
 * Deflate compression helpers: the byte overloads run a DeflateStream over memory streams, and the
 * string overloads add UTF-8 encoding and Base64 so the compressed data travels as text.
 * Compress(string) and Decompress(string) undo each other.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;

/// <summary>
/// 圧縮・解凍ユーティリティ
/// </summary>
public static class Compressor
{

	/// <summary>
	/// バイト配列をdeflate圧縮する
	/// </summary>
	public static byte[] Compress(byte[] data)
	{
		MemoryStream ms = new MemoryStream();
		DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true);
		ds.Write(data, 0, data.Length);
		// Closing the deflate stream flushes its last block into ms, which stays open because
		// leaveOpen is true, so ToArray has to come after this close.
		ds.Close();

		byte[] ret = ms.ToArray();
		ms.Close();

		return ret;
	}

	/// <summary>
	/// deflate圧縮したバイト配列を解凍する
	/// </summary>
	public static byte[] Decompress(byte[] data)
	{
		MemoryStream ms = new MemoryStream(data);
		MemoryStream outMs = new MemoryStream();
		DeflateStream ds = new DeflateStream(ms, CompressionMode.Decompress);

		while (true)
		{
			int b = ds.ReadByte();
			if (b == -1)
			{
				break;
			}
			outMs.WriteByte((byte)b);
		}

		byte[] ret = outMs.ToArray();
		ms.Close();
		outMs.Close();
		ds.Close();

		return ret;
	}

	/// <summary>
	/// 文字列をdeflate圧縮し、Base64に変換する
	/// </summary>
	public static string Compress(string data)
	{
		return Convert.ToBase64String(Compress(Encoding.UTF8.GetBytes(data)));
	}

	/// <summary>
	/// Base64に変換された文字列をdeflate解凍する
	/// </summary>
	public static string Decompress(string data)
	{
		return Encoding.UTF8.GetString(Decompress(Convert.FromBase64String(data)));
	}
}
