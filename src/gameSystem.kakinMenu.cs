using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;

public partial class gameSystem
{
	//課金
	void kakin_menu_draw(GameLib app, int flg)
	{
		int i, j, k, l, n, m;
		int startH = 0;
		int addH = 0;

		int[] icnPtn = {-1,-1,-1,-1,-1,-1,-1, -1, KEY_DIR_MAX};
		string tmpStr;
		string[] sel_menu_str_tbl = { "アイテムを購入する", string.Empty,
			"うんだめし に挑戦！",  string.Empty,
			"広告の消去、ＤＲＰ購入",  string.Empty,
			"「広告消去」購入の復元/",    "ＤＲＰ情報の更新",
			"レビューを投稿する", string.Empty };

		string[] menu_info_tbl = { "ＤＲＰ（ドラゴンポイント）を使用してアイテムを",  "購入します。セーブすると情報が保存されます。",
			"ふくびきけんやＤＲＰを使用して", "便利なアイテム等を手に入れることができます。",
			"データ保存後、購入画面へ移行します。", "ＤＲＰの購入は有料コンテンツです。",
			"データ保存後､情報取得の通信を実行します。", "未反映分のＤＲＰをアプリへ反映させます。",
			"Google Playにアクセスします。", string.Empty };

		string[] dampBtnStr = { "レビューを書く", "戻る" };

		int cgx, cgy;
		int topIdx, lineY, itemOfs;
		int isZoom = 1;
		int zoomVar = 1;


		if ((flg & 4096) != 0)
		{
			return;
		}

		// ダイアログ時の背景
		draw_menu_back(app);

#if UNITY_ANDROID || UNITY_IOS
		if (app.title_jump == 0)
		{
#endif
			if (app.scr_hensu[277] != 9) 
			{
				if((app.kakin_shop_flg == 1 && (app.kakin_gatya_flg == 0 || 
					 ((app.selGrp == 1 && app.selItm != 4 && app.selItm != 3) && app.selSys != 0))) ||
					(app.kakin_shop_flg == 0 && app.mnuFlg == 0))
				{
					window_draw(app, 490,4, 210,KEY_DIR_SHARP, 4, 0, 100);
					setFont( 0,KEY_DIR_6 );
					set_font_kind(1);
					__setColor( app,WHITE );
					setShadowColor( app,0 );
					if(app.kakin_gatya_flg == 1)
					{
						drawString_sub( app,"ふくびきけん",500, KEY_DIR_4, 8);
					}
					else
					{
						drawString_sub(app, "所持ＤＲＰ", 500, KEY_DIR_4, 8);
					}

					if(app.kakin_gatya_flg == 1)
					{
						drawString_sub( app,get_str_large_num(app, get_have_item_num(app, 321, 0), 1)+"枚",634, KEY_DIR_4, 8, KEY_DIR_4);
					}
					else
					{
						//点数表示
						__setColor( app,WHITE );
						draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1,674, KEY_DIR_4 , 1, 8, KEY_DIR_2);
					}

					setFont(0 , KEY_DIR_10);
					set_font_kind(0);
				}
			}

			if(app.kakin_shop_flg == 0 && app.mnuFlg != 0)
			{
				return;
			}

			if(app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3)
			{
				return;
			}

			if(app.selGrp == 1 && app.selItm == 0 && app.kakin_gatya_flg > 0)
			{
				return;
			}
#if UNITY_ANDROID || UNITY_IOS
		}
#endif

		// ダイアログ情報枠
		menu_title_draw(app, 254, 4);

		//ヘルプ
		if (app.selSys == 0)
		{
			if(app.sys_save[KEY_DIR_ASTER] == 0)
			{
				setFont(0 , KEY_DIR_6);
				set_font_kind(1);

				__setColor( app,WHITE );
				setShadowColor(app, 0);
				drawString_sub(app,"ゲームをより楽しんでいただくためのアイテムを入手できます。", 360, USER_KEY_BUTTON_MAX, 9);
				tmpStr = string.Format("アイテム入手には「{0}」を消費します。", "ＤＲＰ");
				drawString_sub(app,tmpStr, 360, 112, 9);
				tmpStr = string.Format("「{0}」はゲーム内で入手されるほか、", "ＤＲＰ");
				drawString_sub(app,tmpStr, 360, 136, 9);
				tmpStr = string.Format("追加でご購入いただくこともできます。", "ＤＲＰ");
				drawString_sub(app,tmpStr, 360, 160, 9);

				__setColor( app,RED);
				drawString_sub(app,"【ご注意】", 360, 196, 9);

				__setColor( app,WHITE );
				tmpStr = string.Format("{0}ご購入時には通信が発生しますが、通信トラブルなどの原因により、", "ＤＲＰ");
				drawString_sub(app,tmpStr, 360, 232, 9);
				tmpStr = string.Format("まれに{0}の購入が失敗することがあります。", "ＤＲＰ");
				drawString_sub(app,tmpStr, 360, SYS_KEY_BUTTON_ON, 9);

				drawString_sub(app,"この場合はお手数ですが、タイトル画面の", 360, 288, 9);
				drawString_sub(app,"「攻略／お問い合わせ」などからKEMCOユーザサポートにご連絡下さい。", 360, 312, 9);
				drawString_sub(app,"トラブル解決のご案内を致します。", 360, 336, 9);


				draw_win_cur_area(app, 138, 364, 442, USER_KEY_BUTTON_MAX, 16384 + 4, 1, 100, 14);

				setFont(0 , KEY_DIR_10);
				set_font_kind(0);

				__setColor( app,YELLOW );
				drawString_sub(app,"ＯＫ", 360, 382, 9);
			}
			else
			{
				// 項目表示
				n = app.selMax;
				addH = n == 5 ? 90 : 88;
				startH = 82;
				for (i = 0; i < n; i++)
				{
					m = startH + ((i / 2) * addH);

					cgx = KEY_DIR_30 + ((i % 2) * 320);
					cgy = m;

					k = 0 + 4;
					l = 1;

					__setColor( app,WHITE );
					j = 100;
					setShadowColor(app, 0);
					if (i == app.selGrp)
					{
						k |= 16384;
						__setColor( app,YELLOW );
					}
					if(i == 2 && sint_get(app, app.kakin_hensu, 0) >= 13000)
					{
						__setColor( app,0x949494);
						k = KEY_DIR_2 | (k & 16384);
						j = KEY_DIR_ANA_ALL;
					}
					draw_win_cur_area(app, cgx, cgy + 10, 300, USER_KEY_BUTTON_MAX, k, l, j, app.dialogFlg == 0 ? 14 + i : 0);

					tmpStr = sel_menu_str_tbl[i * 2];
					if (i == 3)
					{
						drawString_sub(app, sel_menu_str_tbl[i * 2], cgx + 150, cgy + KEY_DIR_8 + 8 - 14, 9);
						drawString_sub(app, sel_menu_str_tbl[i * 2 + 1], cgx + 150, cgy + KEY_DIR_8 + 8 + 14, 9);
					}
					else
					{
						drawString_sub(app, tmpStr, cgx + 150, cgy + KEY_DIR_8 + 8, 9);
					}


					if (icnPtn[i * 2] != -1)
					{
						draw_ptn_sub(app, icnPtn[i * 2],
									480 - str_getWidth(tmpStr) / 2 - KEY_SENSOR_INIT - 10, cgy + 10, 80, 80, 0);
						draw_ptn_sub(app, icnPtn[i * 2 + 1],
									480 + str_getWidth(tmpStr) / 2 + 10, cgy + 10, 80, 80, 0);
					}
				}

				__setColor( app,WHITE );
				setShadowColor(app, 0);
				draw_ptn(app, 2, 8, 284);
				draw_ptn(app, 2, 8, 356);

				//解説文
				if(app.selGrp == 2 && sint_get(app, app.kakin_hensu, 0) >= 13000)
				{
#if UNITY_ANDROID || UNITY_IOS
					drawString_sub( app,"ＤＲＰ（ドラゴンポイント）の所持制限を超えています。", 360, 300, 9);
					drawString_sub( app,"ＤＲＰを消費した後、新たにＤＲＰをご購入ください。", 360, 328, 9);
#endif
				}
				else
				{
					drawString_sub(app, menu_info_tbl[app.selGrp * 2], 360, 300, 9);
					if(app.selGrp > 1)
					{
						__setColor( app,0x53D300 );
					}
					drawString_sub(app, menu_info_tbl[app.selGrp * 2 + 1], 360, 328, 9);
				}
			}
		}
		else if (app.selSys == 1)
		{
			if (app.selGrp == 0)
			{
				if (app.selItm == 0)
				{
#if UNITY_ANDROID || UNITY_IOS
					__setColor( app,WHITE );
					drawStringCenter("ＤＲＰでの買い物終了後", 360, 176 );
					drawStringCenter("データのセーブが必要となります｡", 360, 200 );

					// DRPでの買い物終了後データのセーブが必要となります
					i = 16384 + 4;
					draw_win_cur_area(app, 216, 248, 288, USER_KEY_BUTTON_MAX, i, 1, 100, 14);

					__setColor( app,YELLOW );
					setShadowColor(app, 0);
					drawString_sub(app, "買い物画面へ進む", 360, 268, 9);
#endif
				}
				else if (app.selItm == 1)
				{
					string[] askStr = {"アイテム購入", "買い物終了"};

					for (i = 0; i < 2; i++)
					{
						l = 1;
						k = 0 + 4;
						__setColor( app,WHITE );
						setShadowColor( app,0 );
						if (app.selAsk == i)
						{
							__setColor( app,YELLOW );
							k |= 16384;
						}
						draw_win_cur_area(app, 216, 168 + (i * 90), 288, USER_KEY_BUTTON_MAX, k, l, 100, 14 + i);

						drawString_sub(app, askStr[i], 360, 188 + (i * 90), 9);
					}
				}
				else if (app.selItm == 5)
				{
#if UNITY_ANDROID || UNITY_IOS
					__setColor( app,WHITE );
					drawStringCenter("現在のデータをセーブします｡", 360, KEY_ALL_WORK_IDX );
					drawStringCenter("｢いいえ｣を選ぶと購入結果は", 360, 176);
					drawStringCenter("全てキャンセルされます。　", 360, 204 );

					for (i = 0; i < 2; i++)
					{
						l = 1;
						k = 0 + 4;
						__setColor( app,WHITE );
						setShadowColor( app,0 );
						if (app.selAsk == i)
						{
							__setColor( app,YELLOW );
							k |= 16384;
						}
						draw_win_cur_area(app, 216, 248 + (i * 90), 288, USER_KEY_BUTTON_MAX, k, l, 100, 14 + i);

						drawString_sub(app, ask_str[1 - i], 360, 268 + (i * 90), 9);
					}
#endif
				}
				else if (app.selItm == 6)
				{
#if UNITY_ANDROID || UNITY_IOS
					__setColor( app,WHITE );
					drawStringCenter("データのセーブを", 360, 110);
					drawStringCenter("キャンセルしました｡", 360, 138);

					__setColor( app,0x53D300 );
					setHutiColor(app, 0);

					l = 5;
					drawString_sub(app, "アイテムの購入はキャンセルされました｡", 360, 194, l);

					i = 16384 + 4;
					draw_win_cur_area(app, 216, 248, 288, USER_KEY_BUTTON_MAX, i, 1, 100, 14);
					__setColor( app,WHITE );
					setHutiColor(app, 0);
					drawString_sub(app, "購入選択画面に戻る", 360, 268, 9);
#endif
				}
			}
			// ガチャ
			else if (app.selGrp == 1)
			{
				if(app.kakin_gatya_mode == 0)
				{
					return;
				}

				__setColor( app,WHITE );
				setShadowColor(app, 0);
				if (app.selItm == 0)
				{
					int[] icnPtnWork = {-1,-1,-1,-1,-1,-2, -1};

					setFont(0, KEY_DIR_6);
					set_font_kind(1);

					__setColor( app,WHITE );
					drawString_sub(app, "【ふくびきけん】を使うと貴重なアイテムが手に入るチャンス！", 360, USER_KEY_BUTTON_MAX, 9);
					drawString_sub(app, "【ＤＲＰ】を使うといいものが出るかくりつがあがります。", 360, 92, 9);


					setFont(0 , KEY_DIR_10);
					set_font_kind(0);

					// 項目表示
					n = 4;
					for (i = 0; i < n; i++)
					{
						l = 1;
						k = 0 + 4;
						__setColor( app,WHITE );
						setShadowColor( app,0 );
						if (app.selAsk == i)
						{
							__setColor( app,YELLOW);
							k |= 16384;
						}
						draw_win_cur_area(app, KEY_DIR_30 + ((i % 2) * 320), 128 + ((i / 2) * 88), 300, USER_KEY_BUTTON_MAX, k, l, 100, app.dialogFlg == 0 ? 14 + i : 0);

						drawString_sub(app, gatya_seed_str_tbl[i], 194 + ((i % 2) * 320), 150 +  ((i / 2) * 88), 9);

						if (icnPtnWork[i * 2] != -1)
						{
							draw_ptn_sub(app, icnPtnWork[i * 2],
										480 - str_getWidth(gatya_seed_str_tbl[i]) / 2 - KEY_SENSOR_INIT - 10, 150 + 78 + (i * KEY_ALL_WORK_IDX) - KEY_DIR_4, 80, 80, 0);
							draw_ptn_sub(app, icnPtnWork[i * 2 + 1],
										480 + str_getWidth(gatya_seed_str_tbl[i]) / 2 + 10, 150 + 78 + (i * KEY_ALL_WORK_IDX) - KEY_DIR_4, 80, 80, 0);
						}
					}
					draw_ptn(app, 2, KEY_DIR_2, 296);
					draw_ptn(app, 2, KEY_DIR_2, 368);

					__setColor( app,WHITE );

					for (i = 0; i < 2; i++)
					{
						drawString_sub(app, gatya_seed_setumei_tbl[app.selAsk * 2 + i], 360, 312 + (i * KEY_DIR_10), 9);
					}
				}
				else if(app.selItm == 1 || app.selItm == 9) 
				{
					__setColor( app,WHITE );
					if(app.kakin_gatya_flg == 1)
					{
						drawString_sub( app,"ふくびきけんを１枚消費して挑戦します。", 360, 102, 9);
						setShadowColor(app, 0);
						for (i = 0; i < 2; i++)
						{
							l = 1;
							k = 0 + 4;
							__setColor( app,WHITE );
							if (app.selEqu == i && app.sys_save[KEY_DIR_17] != 0)
							{
								k |= 16384;
								__setColor( app,YELLOW );
							}
							draw_win_cur_area(app, 210, 174 + (i * KEY_ALL_WORK_IDX), 300, USER_KEY_BUTTON_MAX, k, l, 100, ((app.genFlg == 0) && (app.dialogFlg == 0)) ? 14 + i : 0);

							drawString_sub(app, menu_sel_ans_str_tbl[KEY_DIR_ASTER][i], 360, 194 + (i * KEY_ALL_WORK_IDX), 9);
						}
					}
					else
					{
						drawString_sub( app,"ＤＲＰを消費して挑戦します。", 360, USER_KEY_BUTTON_MAX, 9);
						drawString_sub( app,"１回："+get_str_large_num(app, gatya_price_tbl[3], 1)+"消費", 360, 112, 9);
						tmpStr=string.Format("{0}回：{1}消費", get_str_large_num(app,11,1),get_str_large_num(app,gatya_10_price_tbl[2],1));
						drawString_sub( app,tmpStr, 360, 140, 9);
						setShadowColor(app, 0);
						for (i = 0; i < 3; i++)
						{
							l = 1;
							k = 0 + 4;
							__setColor( app,WHITE );
							if (app.selEqu == i && app.sys_save[KEY_DIR_17] != 0)
							{
								__setColor( app,YELLOW );
								k |= 16384;
							}
							draw_win_cur_area(app, 210, 180 + (i * 80), 300, USER_KEY_BUTTON_MAX, k, l, 100, ((app.genFlg == 0) && (app.dialogFlg == 0)) ? 14 + i : 0);

							tmpStr = menu_sel_ans_str_tbl[KEY_DIR_25][i];
							if(tmpStr.IndexOf("%G") >= 0)
							{
								tmpStr = get_str_large_num(app,11,1) + menu_sel_ans_str_tbl[KEY_DIR_25][i].Substring(2);
							}
							drawString_sub(app, tmpStr, 360, 200 + (i * 80), 9);
						}
					}

					if(app.dialogFlg == 0 && app.selItm == 9)
					{
						fillRectRGB(0, 0, 720, 480, 2130706432, 0, 1);
						sel_window_draw(app, 14, 132, menu_sel_str_tbl[KEY_DIR_SHARP], menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selEqu + 1 & 1, KEY_DIR_1, 1);

						if(app.kakin_gatya_flg == 1)
						{
	    					__setColor( app,WHITE );
							drawString_sub(app,"ふくびきけん　を消費して挑戦しますか？", 360, 142, 9);
							__setColor( app,RED );
							drawString_sub(app,"（挑戦するを選択すると　ふくびきけん　を消費します）", 360, 174, 9);
						}
						else
						{
							__setColor( app,WHITE );
							if(app.gatya_renzoku_flg == 0)
							{
								tmpStr=string.Format("{0}ＤＲＰを消費して１回挑戦しますか？",get_str_large_num(app,gatya_price_tbl[3], 1));
							}
							else
							{
								tmpStr=string.Format("{0}ＤＲＰを消費して{1}回挑戦しますか？",get_str_large_num(app,gatya_10_price_tbl[2], 1),get_str_large_num(app,11, 1));
							}
							drawString_sub(app, tmpStr, 360, 142, 9);
							__setColor( app,RED );
							drawString_sub(app, "（挑戦するを選択するとＤＲＰを消費します）", 360, 174, 9);
						}
					}
				}
				else if (app.selItm == 3)
				{
					setFont(0, KEY_DIR_6);
					set_font_kind(1);

					__setColor( app,WHITE );
					setShadowColor(app, 0);
					for (i = 0; i < gatya_seed_help.Length; i++)
					{
						drawString_sub(app, gatya_seed_help[i], 360, 74 + (i * KEY_DIR_14), 9);
					}

					setFont(0 , KEY_DIR_10);
					set_font_kind(0);
				}
				else if (app.selItm == 4)
				{
					n = app.mnuMax;

					setFont(0, KEY_DIR_6);
					set_font_kind(1);
					for (i = 0; i < 2; i++)
					{
						l = 1;
						k = 0 + 4;
						__setColor( app,WHITE );
						setShadowColor( app,0 );
						if (app.selOdr == i)
						{
							__setColor( app,YELLOW );
							k |= 16384;
						}
						draw_win_cur_area(app, KEY_DIR_18, 76 + (i * 58), 148, KEY_DIR_26, k, l, 100, 14 + i);

						drawString_sub(app, gatya_seed_type_tbl[i], 106, 86 + (i * 58), 9);
					}

					setFont(0 , KEY_DIR_10);
					set_font_kind(0);

					cgx = 0;
					cgy = 0;

					__setColor( app,YELLOW );
					drawString_sub(app, "【手に入るアイテム】", 430, 68, 9);


					setFont(0, KEY_DIR_6);
					set_font_kind(1);
					__setColor( app,RED);
					drawString_sub(app, "※各動物キャラは１体まで入手可能です。", 360, 400, 9);
					setFont(0 , KEY_DIR_10);
					set_font_kind(0);

					drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0,0,0, 0, 0, 0);

					// ポジション補正表示UI準備
					if (app.menu_pos_add_x != 0)
					{
						req_flush(1);
						g2d_req_init(layer_zoom[cam_layer],
							200 + screen_ofx,
							cgy - screen_ofy,
							520, 480, 260, 240
						);
						clip_enable_flg = false;

						cgx -= 200 + screen_ofx;
						cgy -= 0 + screen_ofy;

						isZoom = 2;
					}

					__setColor( app,WHITE );
					setShadowColor(app, 0);
					topIdx = app.itemIdxSta;
					for (l = 0; l < isZoom; l++)
					{
						k = cgx + app.menu_pos_add_x;
						// 前見返し表示
						if ((l != 0) && (app.menu_pos_add_x > 0))
						{
							zoomVar = -1;
						}
						// ジャンプ補正
						if (app.menu_flick_jump_idx >= 0 && l > 0)
						{
							topIdx = app.menu_flick_jump_idx;
						}
						else
						{
							topIdx += l * zoomVar;
						}

						k += 720 * ((l * zoomVar));
						lineY = cgy;
						n = 0;
						m = 0;
						itemOfs = 0;
						// 各排出アイテムの間の出現確率枠表示もする
						// 前方にある合計を確認
						for (i = 0; i < topIdx; i++)
						{
							itemOfs += app.shop_price_list[i];
						}

						if (app.shop_price_list[n * 4 + i] > 0)
						{
							// 確率
							__setColor( app,YELLOW);
							tmpStr = gatya_rare_str_tbl[i];
							if(app.selOdr==0)//新機能用対象アイテムではないの為　+4 入る
								tmpStr = gatya_rare_str_tbl[i + 4];
							drawString_sub(app, tmpStr + "の出現確率【" + get_str_large_num(app,gatya_rare_tbl[3][app.selOdr][i], 1) + "％】", k + 430, lineY + KEY_DIR_14 + KEY_DIR_26 + KEY_DIR_14, 9);
							m += 2;

							__setColor( app,WHITE );
							setFont(0, KEY_DIR_6);
							set_font_kind(1);

							for (j = 0; j < app.shop_price_list[n * 4 + i]; j++)
							{
								//モンスター１件ごと
								drawString_sub(app, item_nam_tbl[app.have_item_list[itemOfs * 7 + j * 7]],
												k + (int)(430 - 4 - 105 + ((m % 2) * 200)), lineY + KEY_DIR_14 + KEY_DIR_26 + KEY_DIR_14 + KEY_DIR_16 + (m / 2) * KEY_DIR_22, 9);
								m++;
							}
							m = (short)(((m + 1) / 2) * 2);
							setFont(0, KEY_DIR_10);
							set_font_kind(0);
						}
					}

					// ジャンプ補正UI解除
					if (app.menu_pos_add_x != 0)
					{
						req_flush(1);
						g2d_req_init(layer_zoom[cam_layer]);
						clip_enable_flg = true;
					}

					draw_kazu(app,app.itemIdxSta + 1, 1,718 - 80, 348);
					draw_ptn(app, 105, 652, 348);
					draw_kazu(app, app.mnuMax, 1, 680, 348);

					j = 60;
					// ガチャやめるボタン描画処理
					draw_ptn_sub2(app, j, 192 - ((app.sysTim / 4) % 4), 216, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					sys_key_req(KEY_DIR_SC_UP,
								187, 200, KEY_DIR_ANA_ALL, 60, 1, 2);

					// ガチャ進行ボタン描画処理
					draw_ptn_sub2(app, ++j, 636 + ((app.sysTim / 4) % 4), 216, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					sys_key_req(KEY_DIR_SC_DN,
								631, 200, KEY_DIR_ANA_ALL, 60, 1, 2);

				}
				else if (app.selItm == 5 || app.selItm == 6)
				{
					drawString_sub(app, "うんだめし中････", 360, USER_KEY_BUTTON_MAX, 9);
					if (app.selItm == 6)
					{
						fillRectRGB(0, 0,
									720, 480, 2130706432, 0, 1);
						window_draw(app, 14, 70, 696, 234, 4, 0, 100);
						__setColor( app,WHITE );
						drawString_sub(app, "アイテムが持ちきれないので うんだめし を終了します。", 360, 172, 9);
						draw_ptn(app, 63, 614, 268 + ((app.sysTim / 4) % 5));

						sys_key_req(14,
									-screen_ofx, -screen_ofy,
									screen_width, screen_height, 1, 2);
					}
					else
					{
						if (app.genCnt == 0)
						{
							l = 1;
							k = 0 + 4;
							__setColor( app,WHITE );
							setShadowColor(app, 0);
							if (app.sys_save[KEY_DIR_17] != 0)
							{
								__setColor( app,YELLOW );
								k |= 16384;
							}
							draw_win_cur_area(app, 260, 388, 200, KEY_DIR_MAX, k, l, 100, 18);

							drawString_sub(app, "スキップ", 360, 400 + 2, 9);
						}
						else if (app.genCnt == 1)
						{
							fillRectRGB(0, 0,
										720, 480, 2130706432, 0, 1);
							window_draw(app, 14, 164, 696, 154, 1, 0, 100);
							__setColor( app,YELLOW );
							tmpStr = "【" + gatya_rare_str_tbl[(int)app.gatya_rare] + "】";
							if(app.kakin_gatya_flg == 1)
							{
								tmpStr = "【" + gatya_rare_str_tbl[(int)app.gatya_rare+ 4] + "】";
							}
							drawString_sub(app, tmpStr, 360, 186, 9);
							__setColor( app,WHITE );
							for (i = 0; i < app.generate_data[0]; i++)
							{
								drawString_sub(app, app.code_put_work_str[i], 360, 191 - ((app.generate_data[0] - 1) * KEY_DIR_2) + (i * KEY_DIR_18) + KEY_DIR_21, 9);
							}

							drawString_sub(app, "を手に入れました！", 360, 274, 9);
							draw_ptn(app, 63, 614, 274 + ((app.sysTim / 4) % 5));

							sys_key_req(14,
										-screen_ofx, -screen_ofy,
										screen_width, screen_height, 1, 2);
						}
						else if(app.dialogFlg == 0)
						{
							fillRectRGB(0, 0,
										720, 480, 2130706432, 0, 1);
							sel_window_draw(app, 14, 132, menu_sel_str_tbl[KEY_DIR_26], menu_sel_ans_str_tbl[KEY_DIR_26], 2, app.selPos, 14, 0);

	    					__setColor( app,WHITE );
							drawString_sub(app,"続けて、挑戦しますか？", 360, 142, 9);
							__setColor( app,RED );
							if(app.kakin_gatya_flg == 1)
							{
								drawString_sub(app,"ふくびきけん１枚消費",360, 174, 9);
							}
							else if(app.gatya_renzoku_flg != 0)
							{
								tmpStr=string.Format("{0}ＤＲＰ消費",get_str_large_num(app,gatya_10_price_tbl[2], 1));
								drawString_sub(app,tmpStr,360, 174, 9);
							}
							else
							{
								tmpStr=string.Format("{0}ＤＲＰ消費",get_str_large_num(app,gatya_price_tbl[3], 1));
								drawString_sub(app,tmpStr,360, 174, 9);
							}
						}
						// ガチャとダイアログ重複描画
						draw_2d_req_draw(app);
					}
				}
			}
			else if (app.selGrp == 2)
			{
				__setColor( app,WHITE );
				setFont(0, KEY_DIR_6);
				set_font_kind(1);

				drawStringCenter("ＤＲＰを購入するには､通信を行い", 360, 64 - 2 );
				drawStringCenter("購入画面で手続きを行う必要があります。", 360, 88 - 2);

				drawStringCenter("｢は　い｣を選択すると､セーブ画面に", 360, 112 - 2 );
				drawStringCenter("移行し､セーブ完了後に通信を行います。", 360, 136 - 2 );

				drawStringCenter("ＤＲＰ購入後に、ＤＲＰの確認の為､", 360, 184 - 2 );
				drawStringCenter("再度通信を行います。", 360, 208 - 2 );

				drawStringCenter("通信後ＤＲＰが確認できない場合は", 360, 232 - 2 );
				drawStringCenter("｢ＤＲＰ情報の更新｣を選択し､", 360, 256 - 2 );
				drawStringCenter("手動で行って下さい｡", 360, 280 - 2 );

				setFont(0, KEY_DIR_10);
				set_font_kind(0);

				for (i = 0; i < 2; i++)
				{
					__setColor( app,WHITE );
					setShadowColor(app, 0);
					k = 0 + 4;
					l = 1;
					if (app.selAsk == i)
					{
						__setColor( app,YELLOW );
						k |= 16384;
					}
					draw_win_cur_area(app, 192, 320 + (i * 60), 312, KEY_DIR_SHARP, k, l, 100, 14 + i);

					drawString_sub(app, ask_str[1 - i], 348, 320 + 12 + (i * 60), 9);
				}
			}
			else if (app.selGrp == 3)
			{
				__setColor( app,WHITE );
				drawStringCenter("ＤＲＰ情報の確認をするには", 360, 78);
				drawStringCenter("通信を行う必要があります｡", 360, 106);
				drawStringCenter("｢は　い｣を選択すると､セーブ画面に", 360, 134);
				drawStringCenter("移行し､セーブ完了後に通信を行います。", 360, 162);

				for (i = 0; i < 2; i++)
				{
					__setColor( app,WHITE );
					setShadowColor(app, 0);
					k = 0 + 4;
					l = 1;
					if (app.selAsk == i)
					{
						__setColor( app,YELLOW );
						k |= 16384;
					}
					draw_win_cur_area(app, 192, 240 + (i * 73), 312, KEY_DIR_SHARP, k, l, 100, 14 + i);

					drawString_sub(app, ask_str[1 - i], 348, 240 + 12 + (i * 73), 9);
				}
			}
			else if (app.selGrp == 4)
			{
				web_view_ctrl_draw(app);
			}
			else if (app.selGrp == 5)
			{
				menu_title_draw(app, 254, 4);

				__setColor( app,WHITE );
				drawStringCenter("このアプリのレビューを書いてみませんか？", 360, 108);
				drawStringCenter("あなたのご意見・ご感想は", 360, 144);
				drawStringCenter("ゲームの発展に役立てられます！", 360, 170);

#if UNITY_ANDROID || UNITY_IOS
				if (app.title_jump == 0)
				{
					drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に", 360, 238);
					drawStringCenter("移行し､セーブ完了後に通信を行います。", 360, 262);
				}
#endif
				for (i = 0; i < 2; i++)
				{
					__setColor( app,WHITE );
					setShadowColor(app, 0);
					k = 0 + 4;
					l = 1;
					if (app.selAsk == i)
					{
						__setColor( app,YELLOW );
						k |= 16384;
					}
					//i 0,1 がボタン
					draw_win_cur_area(app, 170, 270 + (i * KEY_DIR_ANA_ALL), 380, KEY_DIR_28, k, l, 100, 14 + i);

					drawString_sub(app, dampBtnStr[i], 358, 276 + (i * KEY_DIR_ANA_ALL), 9);
				}
			}
		}
	}

    void review_jump_set(GameLib app)
    {
        UnityEngine.Application.OpenURL("market://details?id=" + pack_name);

		app.review_flg = 0;
		back_draw_cnt = 3;

		// タイトルからのセーブ時は時たん処理を通さない
		if (app.title_jump == 0)
		{
			app.scr_flg[185] = 1;
		}
		app.sys_save[KEY_DIR_18] = 1;
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		// ポイント数値保存
		data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);

		kakin_point_update(app);

		// タイトルからのセーブ時は時たん処理を通さない
		if (app.title_jump == 0)
		{
			if (app.scr_hensu[277] == 9)
			{
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
			}

			app.cptDrw &= ~0x04000000;
		}
	}

	void kakin_menu_save_init(GameLib app, short mode)
	{
		app.selOpt = app.selSys;
		app.selUse = app.selGrp;
		app.selSubMnu = app.selAsk;

		if (mode == 0)
		{
			app.review_flg = 1;
		}
		else
		{
			app.kakin_jump_flg = mode;
			if(mode == 3)
			{
				kakin_point_henkou = true;
			}
		}

		if (app.kakin_shop_flg == 0)
		{
			app.selMnu = 8;
			app.selSys = 0;

			app.not_flip_cnt = 2;

			app.scr_hensu[294] =  app.gchr_object_x[app.plyIdx];
			app.scr_hensu[295] =  app.gchr_object_y[app.plyIdx];
			app.scr_hensu[1110] =  app.gchr_muki[app.plyIdx];
			app.keep_msg_game[0] = app.scr_hensu[276];
			app.keep_msg_game[1] = app.scr_hensu[277];
			app.keep_msg_game[2] = app.scr_hensu[7];

			app.mnuFlg = KEY_DIR_SHARP;
			app.player_max = (sbyte) player_num_get(app);
			app.map_name_pha = 0;
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			app.show_stat_sel = 0;
			app.show_chr =	 0;
			app.selGrp = 0;
			app.selCurPos = -1;
			app.selCurSubPos = -1;
			app.item_use_mode = 0;
			app.use_item_num = -1;
			app.use_item_chr = -1;
			app.sub_cock_draw_cancel_flg = 0;

			menu_save_init(app);
			app.sftKeyChg = 0;
		}
		else
		{
			menu_save_init(app);
			app.kakin_shop_flg = 2;
		}
	}

	void kakin_point_set(GameLib app, int setPoint)
	{
		if (setPoint > 0)
		{
			kakin_point_add(app, setPoint);
		}
	}

	void kakin_point_add(GameLib app, int addPoint)
	{
		int dDat = sint_get(app, app.kakin_hensu, 0);
		dDat += addPoint;
		if(dDat >  99999)
		{
			dDat = 99999;
		}

		sint_set(app, app.kakin_hensu, 0, dDat);
		data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);

		kakin_point_update(app);
	}

	// ポイントをアップデート
	void kakin_point_update(GameLib app)
	{
		int dPoint = sint_get(app, app.kakin_hensu, 0);

		// DRP更新
		Binding.user_priritec_point_update(dPoint);
	}
}
