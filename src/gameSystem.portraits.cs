public partial class gameSystem
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// メイン領域画像の削除
    /// </summary>
    //-------------------------------------------------------------------------
    private void ctl_img_free(GameLib app)
    {
        // bup_init runs before the deletions, so every position's number, image marker and
        // character go back to their empty values together with the images they referred to.
        bup_init(app);

        // Slots 4, 5 and 6 hold the base image of positions 0, 1 and 2, because bup_set loads
        // position pos into slot 4 + pos. Slot 3 is freed after them.
        for (int idx = 0; idx < 3; idx++)
        {
            image_delete(app, 4 + idx);
        }

        image_delete(app, 3);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 初期化(BUP)
    /// </summary>
    //-------------------------------------------------------------------------
    private void bup_init(GameLib app)
    {
        // Each of the three positions, 0 to 2, returns to the same empty state bup_clr produces.
        // Here the face, mouth and tere types and their sub-types are also zeroed.
        for (int bup_no = 0; bup_no < 3; bup_no++)
        {
            app.bupNum[bup_no] = 0;
            app.bupImg[bup_no] = app.bupOldNum[bup_no] = 0;
            app.bupChr[bup_no] = KEY_DIR_16;
            app.face_type[bup_no] = 0;
            app.mouth_type[bup_no] = 0;
            app.tere_type[bup_no] = 0;
            app.face_sub_type[bup_no] = 0;
            app.mouth_sub_type[bup_no] = 0;
        }

        // -1 is the value bup_set and bup_clr treat as no active position.
        app.bup_active_num = 99;        // 選択肢選択後の反応
        app.bup_active_pos = -1;        // アクティブなキー横の座標
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// BUPウィンドウの表示
    /// </summary>
    //-------------------------------------------------------------------------
    private void bup_set(GameLib app, int num, int pos)
    {
        int idx, save_num;

        // For num from 11 up, row 10 of bup_num_tbl overwrites this value. For num 1 to 10, row
        // num - 1 overwrites it.
        int dx = 0;    // イモＢＵＰ（声でそう）は２ドットずらして揃えること！
        
        // 背景マップを再合成
        app.map_rewrite_flg = 1;

        // num 0 hides portraits instead of showing one. A nonzero num picks a table row: 1 to 10
        // use row num - 1, and every number from 11 up shares row 10.
        if (num != 0)
        {
            // 取得した座標の選択肢番号が 0 ではない時、
            // 選択肢の登録番号を-1 した値が配列で
            // それぞれの選択肢のパターンを取得する
            idx = num - 1;

            // The previous pattern is kept so the base image is reloaded only when the table gives
            // this position a different pattern.
            save_num = app.bupNum[pos];

            if (num < 11)
            {
                app.bupNum[pos] = bup_num_tbl[idx][0];
                app.bupChr[pos] = bup_num_tbl[idx][2];
                dx = bup_num_tbl[idx][3];   // 顔の座標をずらす処理を取得
                app.bup_active_pos = (short)pos;
            }
            else
            {
                // 最後の選択肢(リセット)のCGパターン
                app.bupNum[pos] = bup_num_tbl[10][0];
                // 最後の選択肢(リセット)の主人公ID
                app.bupChr[pos] = bup_num_tbl[10][2];
                // 最後の選択肢(リセット)の顔座標のずらす処理を取得
                dx = bup_num_tbl[10][3];
                // 他の主人公の選択の活性化をモードにする
                app.bup_active_pos = -1;
            }

            // Images are re-registered only when num differs from the number last loaded at this
            // position. Repeating the same num only recomputes the coordinates.
            if (app.bupImg[pos] != (sbyte)num)
            {
                // The thresholds map each num from 1 to 10 to its own pattern set. Every branch
                // writes into slot 4 + pos, so one position never replaces another position's
                // image.
                if (num <= 10)
                {
                    // BUPの下地画像は選択番号が変わっていてセットを行う
                    if ((int)save_num != app.bupNum[pos])
                    {
                        // 指定画像を削除
                        image_delete(app, 4 + pos);

                        // BUPの下地画像を設定する
                        if (num <= 1)
                        {
                            image_ptn_set_name_png(app, "set1", (4 + (int)pos), bup00_ptn, 1047, 0, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 2)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup01_ptn, 1094, 1, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 3)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup02_ptn, 1141, 2, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 4)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup03_ptn, 1188, 3, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 5)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup04_ptn, 1235, 4, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 6)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup05_ptn, 1282, 5, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 7)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup06_ptn, 1329, 6, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 8)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup07_ptn, 1376, 7, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 9)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup08_ptn, 1423, 8, KEY_ALL_WORK_IDX);
                        }
                        else if (num <= 10)
                        {
                            image_ptn_set_name_png(app, "set1", 4 + pos, bup09_ptn, 1470, 9, KEY_ALL_WORK_IDX);
                        }
                    }
                }
                else if (num >= 11)
                {
                    // CGパターンを再登録
                    image_ptn_set_name_png(app, "set1", 4, null, -1, (KEY_DIR_14 + (num - 11)), KEY_ALL_WORK_IDX);
                }

                // bupImg is what the reload test above compares against on the next call.
                app.bupImg[pos] = (sbyte)num;
                app.bupCnt[pos] = 0; // 減衰カウンタ
            }

            // bupOldNum is updated on every nonzero call, even when no image was reloaded.
            app.bupOldNum[pos] = (sbyte)num;

            // Numbers from 11 up are instead centred on x 360, using the width of the image in
            // slot 4, and placed at y 0. For example, a width of 200 gives x 260.
            if (num < 11)
            {
                // all_ptn holds four values per pattern, with the width at offset 2 and the height
                // at offset 3. For example, a table x of 200, width 160 and dx 2 give X = 200 - 80
                // + 2 = 122. A height of 300 with screen_ofy 0 gives Y = 180, so the image's
                // bottom edge sits at 480 + screen_ofy.
                if (num <= 10)
                {
                    // 座標を登録する
                    // X座標はテーブル位置から画像幅の半分を減算してずらし値を加算
                    app.bupPosX[pos] = (short)(bup_pos_tbl[pos] - ((app.all_ptn[app.bupNum[pos] * 4 + 2] / 2) & 0xffff) + dx);

                    // Y座標はテーブルデータを減算する
                    app.bupPosY[pos] = (short)((480 + screen_ofy) - (app.all_ptn[app.bupNum[pos] * 4 + 3] & 0xffff));
                }
                else
                {
                    // 閉じるは上部の左右どちらも同じ
                    app.bupPosY[pos] = (short)USER_KEY_BUTTON_MAX;
                }
            }
            else
            {
                // 閉じるは上部の左右どちらも同じ
                app.bupPosX[pos] = (short)(360 - (Iget_image_width(4) / 2));
                app.bupPosY[pos] = 0;
            }

            // キーコントローラ表示
            app.cptDrw |= SYS_KEY_BUTTON_OFF;
        }
        else
        {
            // pos 3 stands for all three positions at once. Any other pos clears only that
            // position.
            if (pos == 3)
            {
                // 閉ボタンは表示と同時に3人とも消す
                for (idx = 0; idx < 3; idx++)
                {
                    bup_clr(app, idx);
                }
            }
            else
            {
                bup_clr(app, pos);
            }
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 選択肢消去
    /// </summary>
    //-------------------------------------------------------------------------
    private void bup_clr(GameLib app, int pos)
    {
        // Zeroing bupImg along with bupNum makes the reload test in bup_set pass again for any
        // nonzero num.
        app.bupNum[pos] = 0;
        app.bupChr[pos] = KEY_DIR_16;
        app.bupOldNum[pos] = app.bupImg[pos] = 0;

        // Only the position being cleared gives up the active marker. A different active position
        // keeps it.
        if (app.bup_active_pos == pos)
        {
            app.bup_active_pos = -1;   // 選択終了したのもは活性化モードを解除
        }

        // 選択肢が0の場合のキーコントローラ非表示
        for (int i = 0; i < 3; i++)
        {
            // The early return leaves the key controller flag set while any position still has a
            // nonzero number.
            if (app.bupNum[i] != 0) 
            {
                return;
            }
        }

        // -X - 1 equals ~X in two's complement, so this clears exactly the SYS_KEY_BUTTON_OFF bits
        // that bup_set turned on.
        app.cptDrw &= -SYS_KEY_BUTTON_OFF - 1;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 選択肢を表示するかどうかの判断
    /// </summary>
    //-------------------------------------------------------------------------
    private int bup_disp_chk(GameLib app)
    {
        // Returns 1 only when the screen is locked or a message wait is pending and at least one
        // position holds a nonzero number. Otherwise it returns 0.
        int bup_no;

        // 範囲で描画するキャラクター数 0
        int res = 0; 

        // メッセージウィンドウに連動したロック状態か
        if (Scr_lock_chk(app) || (app.scr_msg_wait != 0))
        {
            // 範囲でのキャラクター数までループ
            for (bup_no = 0; bup_no < 3; bup_no++)
            {
                // 表示然としているキャラクタがいるかの判断
                if (app.bupNum[bup_no] != 0)
                {
                    // 範囲で描画するキャラクター数 を 1
                    res = 1;
                    // The first nonzero position decides the result, so the remaining positions
                    // need not be checked.
                    break;
                }
            }
        }

        // 範囲で描画するキャラクター数
        return res;
    }
}
