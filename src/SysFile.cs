using System;
using UnityEngine;

// データファイル読込（src/Resources のデータを Unity の Resources から読む）
public class SysFile
{
	// 読めた時はデータと長さ、無い時は null と長さ0
	public byte[] fread_buff(string name, out int len)
	{
		TextAsset res = Resources.Load<TextAsset>(name);
		if (res == null) {
			len = 0;
			return null;
		}
		byte[] buf = res.bytes;
		len = buf.Length;
		return buf;
	}
}
