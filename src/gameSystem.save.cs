using System;
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{
	public long game_q_save_data;
	public long game_q_save_flg;
	public int game_q_save_wait;
	// せってい (opt_dat_str の番号ごと) の sys_save の番号; -1 は値を持たない行 (ラベル 0 を表示)
	// 4 操作方法, 6 戦闘エフェクト, 8 振動, 11 難易度, 12 キャラの読み込み (def_chr_obj_num), 13 全回復ボタン,
	// 14 高速移動, 15 オートボタン, 17 データ送信, 20 エンカウント, 21 マップボタン, 22 ツイートボタン,
	// 24 ウインドウの透過, 26 ミニマップ
	public int[] sys_sav_tbl = {
		-1, -1, -1, -1, 28, -1, 22, -1, 3, -1,
		-1, 25, 43, 29, 9, 55, -1, 48, -1, -1,
		54, 56, 72, -1, 63, -1, 65, -1, -1 };
	// 設定の初期化で戻す値 (最初の起動で入る値と同じ)
	public int[] sys_sav_def_tbl = {
		0, 0, 0, 0, 0, 0, 1, 0, 1, 0,
		0, 1, 0, 1, 0, 1, 0, 0, 0, 0,
		2, 1, 1, 0, 0, 0, 1, 0, 0 };

	//-----------------------------------------------------------------
	// セーブファイル（savedata{idx}）への書き込み・読み込み
	//-----------------------------------------------------------------
	// Writes len bytes of data from ofs to savedata{idx}. Returns len, or -1 on failure.
	public int data_idx_save(GameLib app, sbyte[] data, int idx, int ofs, int len)
	{
		sbyte[] buf = data;
		if (ofs != 0) {
			buf = new sbyte[len];
			data_move_byte2byte(buf, data, 0, ofs, len);
		}
		return setRecord(app, idx, buf, len);
	}
	// len counts shorts; each is stored low byte first (2 * len bytes).
	public void data_idx_save_short(GameLib app, short[] data, int idx, int ofs, int len)
	{
		sbyte[] buf = new sbyte[len * 2];
		data_move_short2byte(buf, data, 0, ofs, len);
		setRecord(app, idx, buf, len * 2);
	}
	// Reads at most len bytes of savedata{idx} into data. Returns the count read, or -1.
	public int data_idx_load(GameLib app, sbyte[] data, int idx, int len)
	{
		return getRecord(app, idx, data, len);
	}
	// len counts bytes (2 per short). A missing file leaves data as it was.
	public void data_idx_load_short(GameLib app, short[] data, int idx, int len)
	{
		sbyte[] buf = new sbyte[len];
		int rlen = getRecord(app, idx, buf, len);
		if (rlen > 0) {
			data_move_byte2short(data, buf, 0, 0, rlen / 2);
		}
	}

	//-----------------------------------------------------------------
	// 2つのshortで1つのintを持つ（下位16bit、上位16bit）
	//-----------------------------------------------------------------
	public int sint_get2(GameLib app, short[] buf, int lo, int hi)
	{
		return (buf[lo] & 0xffff) | (buf[hi] << 16);
	}
	// Three shorts (low, middle, high): the long counters kept by slong_set.
	public int sint_get2(GameLib app, short[] buf, int lo, int mid, int hi)
	{
		return (int)((buf[lo] & 0xffffL) | ((buf[mid] & 0xffffL) << 16) | ((long)buf[hi] << 32));
	}
	public void sint_set2(GameLib app, short[] buf, int lo, int hi, int dat)
	{
		buf[lo] = (short)(dat & 0xffff);
		buf[hi] = (short)(dat >> 16);
	}
	public void sint_add2(GameLib app, short[] buf, int lo, int hi, int add)
	{
		sint_set2(app, buf, lo, hi, sint_get2(app, buf, lo, hi) + add);
	}

	// The int at idx and idx + 1 (gold 308, points kakin_hensu[0], counters...).
	public int sint_get(GameLib app, short[] buf, int idx)
	{
		return sint_get2(app, buf, idx, idx + 1);
	}
	public void sint_set(GameLib app, short[] buf, int idx, int dat)
	{
		sint_set2(app, buf, idx, idx + 1, dat);
	}
	// Callers cap the result themselves (99999999 etc).
	public void sint_add(GameLib app, short[] buf, int idx, int add)
	{
		sint_set(app, buf, idx, sint_get(app, buf, idx) + add);
	}
	// -1, 0 or 1 as the stored value is below, equal to or above dat.
	public int sint_cmp(GameLib app, short[] buf, int idx, int dat)
	{
		int now = sint_get(app, buf, idx);
		if (now < dat) {
			return -1;
		}
		if (now > dat) {
			return 1;
		}
		return 0;
	}

	// A long in three shorts, idx to idx + 2 (scr_hensu 1079..1081, e + 24..26); callers cap it
	// at 999999999.
	public long slong_get(GameLib app, short[] buf, int idx)
	{
		return (buf[idx] & 0xffffL) | ((buf[idx + 1] & 0xffffL) << 16) | ((long)buf[idx + 2] << 32);
	}
	public void slong_set(GameLib app, short[] buf, int idx, long dat)
	{
		buf[idx] = (short)(dat & 0xffff);
		buf[idx + 1] = (short)((dat >> 16) & 0xffff);
		buf[idx + 2] = (short)(dat >> 32);
	}
	public void slong_add(GameLib app, short[] buf, int idx, long add)
	{
		slong_set(app, buf, idx, slong_get(app, buf, idx) + add);
	}

	//-----------------------------------------------------------------
	// ビット操作：bit_no は1から、cnt は使う個数（short 16bit、byte 8bit）
	//-----------------------------------------------------------------
	public int sint_bit_get(GameLib app, short[] buf, int idx, int cnt, int bit_no)
	{
		bit_no--;
		if (bit_no < 0 || bit_no >= cnt * 16) {
			return 0;
		}
		return (buf[idx + bit_no / 16] >> (bit_no % 16)) & 1;
	}
	public void sint_bit_set(GameLib app, short[] buf, int idx, int cnt, int bit_no, int on)
	{
		bit_no--;
		if (bit_no < 0 || bit_no >= cnt * 16) {
			return;
		}
		int i = idx + bit_no / 16;
		int mask = 1 << (bit_no % 16);
		if (on != 0) {
			buf[i] = (short)(buf[i] | mask);
		} else {
			buf[i] = (short)(buf[i] & ~mask);
		}
	}
	// Bit bit_no (from 0) of cnt bytes from idx.
	public void byte_bit_set(GameLib app, sbyte[] buf, int idx, int cnt, int bit_no, int on)
	{
		if (bit_no < 0 || bit_no >= cnt * 8) {
			return;
		}
		int i = idx + bit_no / 8;
		int mask = 1 << (bit_no % 8);
		if (on != 0) {
			buf[i] = (sbyte)(buf[i] | mask);
		} else {
			buf[i] = (sbyte)(buf[i] & ~mask);
		}
	}

	// size bytes from idx as one value, low byte first (sys_save 73: year, 110..: random seeds).
	public int bdat_get(GameLib app, sbyte[] buf, int idx, int size)
	{
		int dat = 0;
		for (int i = 0; i < size; i++) {
			dat |= (buf[idx + i] & 255) << (i * 8);
		}
		return dat;
	}
	public void bdat_set(GameLib app, sbyte[] buf, int idx, int dat, int size)
	{
		for (int i = 0; i < size; i++) {
			buf[idx + i] = (sbyte)((dat >> (i * 8)) & 255);
		}
	}

	// 死の宣告カウント：状態カウンタ mode 番に残りターンを入れる
	public void dcount_dat_set(GameLib app, int chr, int cnt, int mode)
	{
		if (cnt > 127) {
			cnt = 127;
		}
		app.btl_chr_stat_counter[chr][mode] = (sbyte)cnt;
		app.dcounter_chk_flg = true;
	}

	//-----------------------------------------------------------------
	// 宝箱の開封ビット：マップ（scr_hensu[299] の下位6bit）ごとに2 short（KEY_DIR_18 = 32個分）
	//-----------------------------------------------------------------
	public int tbx_open_hen_idx_get(GameLib app, int map)
	{
		return 1200 + (map & 0x3f) * 2;
	}
	public int tbx_bit_data_get(GameLib app, int map)
	{
		return sint_get(app, app.scr_hensu, tbx_open_hen_idx_get(app, map));
	}
	// 開けた宝箱キャラを開いた向き（1）にする
	public void tbx_open_set(GameLib app, int chr)
	{
		app.gchr_muki[chr] = 1;
	}
}
