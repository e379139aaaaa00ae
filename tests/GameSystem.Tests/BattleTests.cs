using System.Linq;
using UnityEngine;
using Xunit;

namespace GameSystem.Tests
{
	// Battles on the field (map 20): encounter, the turn, victory, defeat menu, escape.
	public class BattleTests
	{
		// New game, then the field (Play.WalkToField).
		static gameSystem.GameLib ToField(Play play)
		{
			play.NewGame();
			play.WalkToField();
			return play.App;
		}

		// Walks up and down the field until a battle starts and asks for the first command.
		static int WalkToBattle(Play play, gameSystem.GameLib app)
		{
			// walk-ends counted by the encounter counter, which starts at 8 to 31 (encounter_init)
			int steps = 0, left = play.Game.encount_step;
			Assert.InRange(left, 1, 31);
			for (int i = 0; i < 3000 && app.gamPha == 13; i++) {
				int n = play.Game.encount_step;
				play.Player.Key((i / 40) % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow, 1);
				if (play.Game.encount_step == n - 1) steps++;
			}
			Assert.Equal(left - 1, steps);	// the last walk-end meets the enemies
			Assert.NotEqual(13, app.gamPha);
			for (int i = 0; i < 300 && !(app.gamPha == 34 && app.btl_pha == 2); i++) play.Player.Frame();
			Assert.Equal((34, 2), (app.gamPha, app.btl_pha));
			return steps;
		}

		// Presses Return whenever the battle asks for a command or target, until the battle ends.
		static void FightWithReturn(Play play, gameSystem.GameLib app)
		{
			for (int i = 0; i < 3000 && app.gamPha == 34 && app.btl_pha != 53; i++) {
				if (app.btl_pha == 2 || app.btl_pha == 7) play.Player.Key(KeyCode.Return, 1);
				else play.Player.Frame();
			}
		}

		// One key, then the frames the game needs before it takes the next one.
		static void Press(Play play, KeyCode key)
		{
			play.Player.Key(key);
			play.Player.Wait(4);
		}

		static int Gold(gameSystem.GameLib app) => app.scr_hensu[308] & 0xffff | app.scr_hensu[309] << 16;

		[Fact]
		public void WalkingOnTheFieldMeetsEnemiesAndShowsTheCommands()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			Assert.Equal(1, app.map_emy_flg);
			WalkToBattle(play, app);
			Assert.InRange(play.Game.encount_step, 8, 31);	// counted again for the next battle
			foreach (string s in new[] { "こうげき", "スキル", "ぼうぎょ", "アイテム", "オート", "にげる", "スライム", "ワーカービー", "コボルト" })
				Assert.True(play.Shows(s), s + "\n" + play.Screen);
			Assert.Contains(play.Player.Screen(), l => l.Contains("ＨＰ30／30"));
		}

		// The encounter row of the settings (sys_save[54]): エンカウントしない meets nothing even at
		// the last step, １歩ごと counts one step, 通常の半分 twice as many.
		[Fact]
		public void EncounterOptionSetsTheSteps()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			app.sys_save[54] = 0;
			play.Game.encount_step = 1;
			for (int i = 0; i < 80; i++) play.Player.Key((i / 40) % 2 == 0 ? KeyCode.UpArrow : KeyCode.DownArrow, 1);
			Assert.Equal((13, 1), ((int)app.gamPha, play.Game.encount_step));
			app.sys_save[54] = 4;
			play.Game.encounter_init(app);
			Assert.Equal(1, play.Game.encount_step);
			app.sys_save[54] = 1;
			play.Game.encounter_init(app);
			Assert.InRange(play.Game.encount_step, 16, 62);
		}

		[Fact]
		public void AttacksWinTheBattleGiveExpGoldLevelAndGoBackToTheMap()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			int x = app.gchr_x[app.plyIdx], y = app.gchr_y[app.plyIdx];
			int chr = app.scr_hensu[7931 + app.scr_hensu[7943] * 4];
			int lv = app.scr_hensu[4001 + chr * 130 + 12], gold = Gold(app), var1 = app.scr_hensu[1];
			FightWithReturn(play, app);
			play.WaitFor("戦闘に勝利した！", 100);
			Assert.True(play.Shows("経験値　26"), play.Screen);
			Assert.True(play.Shows("ゴールド　9"), play.Screen);
			Assert.True(play.Shows("エイブラムはレベルが上がった！"), play.Screen);
			Press(play, KeyCode.Return);
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			Assert.Equal(20, app.scr_hensu[299]);
			Assert.Equal((x, y), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			Assert.Equal(gold + 9, Gold(app));	// the purse
			Assert.Equal(var1, app.scr_hensu[1]);	// a script variable
			Assert.Equal(lv + 1, app.scr_hensu[4001 + chr * 130 + 12]);
			// the next battle: the raised level gives a higher maximum HP
			int hpmax = app.btl_chr_hp_max[0];
			WalkToBattle(play, app);
			Assert.True(app.btl_chr_hp_max[0] > hpmax, $"max HP {hpmax} -> {app.btl_chr_hp_max[0]}");
		}
			[Fact]
		public void AutoBattleFightsAlone()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			// the cursor starts on こうげき (2); オート is below-left of it (4)
			Press(play, KeyCode.DownArrow);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.Return);
			Assert.True(app.btl_auto_flg);
			for (int i = 0; i < 2000 && app.gamPha == 34; i++) {
				play.Player.Frame();
				Assert.NotEqual(2, app.btl_pha);	// never asks for a command
			}
			play.WaitFor("戦闘に勝利した！", 100);
		}

		[Fact]
		public void EscapeLeavesTheBattleBackOnTheMap()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			int x = app.gchr_x[app.plyIdx], y = app.gchr_y[app.plyIdx], gold = Gold(app);
			Press(play, KeyCode.UpArrow);	// にげる (top right)
			Press(play, KeyCode.Return);
			play.WaitFor("戦闘から離脱しますか？", 10);
			Press(play, KeyCode.Return);	// 離脱する
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			Assert.False(play.Shows("戦闘に勝利した！"));
			Assert.Equal((x, y), (app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
			Assert.Equal(gold, Gold(app));
		}

		// The hero at 1 HP falls to the first blow.
		static void LoseBattle(Play play, gameSystem.GameLib app)
		{
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = 1;
			FightWithReturn(play, app);
			Assert.Equal((34, 53), (app.gamPha, app.btl_pha));
			play.Player.Wait(2);
		}

		[Fact]
		public void DefeatMenuRefusesUnpaidReviveRetriesAndQuitsToTheTitle()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			LoseBattle(play, app);
			Assert.True(play.Shows("メンバー全員が倒れました。"), play.Screen);
			Assert.True(play.Shows("現在の所持ＤＲＰ：0"), play.Screen);
			Assert.True(play.Shows("戦闘を継続(ダイヤ100個)") && play.Shows("戦闘を継続する") && play.Shows("タイトルへ戻る"), play.Screen);
			// one menu, the battle window: each row once (with its shadow)
			Assert.Equal(2, play.Player.Screen().Count(l => l.EndsWith("\"タイトルへ戻る\"")));
			// row 0, the paid revive, needs 100 points: refused by key and by tap
			Assert.Equal(0, app.genFlg);
			Press(play, KeyCode.Return);
			play.Player.Touch(480, 168);
			play.Player.Wait(2);
			Assert.Equal((34, 53, 0), (app.gamPha, app.btl_pha, (int)app.q_active2));
			// row 1, tapped: retry from the snapshot, asked first
			play.Player.Touch(480, 234);
			play.Player.Wait(2);
			Assert.Equal(54, app.btl_pha);
			Assert.True(play.Shows("戦闘を継続しますか？") && play.Shows("は　い"), play.Screen);
			play.Player.Touch(480, 340);	// は　い
			for (int i = 0; i < 300 && !(app.gamPha == 34 && app.btl_pha == 2); i++) play.Player.Frame();
			Assert.Equal((34, 2), (app.gamPha, app.btl_pha));
			Assert.Equal(30, app.btl_chr_hp[0]);
			Assert.Equal(3, app.btl_chr_max - app.btl_ply_max);
			Assert.True(play.Shows("スライム"), play.Screen);
			// lose again with 100 points: row 0 asks to use them (いいえ), row 2 tapped: quit to the title
			app.kakin_hensu[0] = 100;
			LoseBattle(play, app);
			Press(play, KeyCode.Return);
			play.Player.Wait(2);
			Assert.True(play.Shows("ＤＲＰを使いますか？"), play.Screen);
			Press(play, KeyCode.DownArrow);
			Press(play, KeyCode.Return);
			play.Player.Wait(2);
			Assert.Equal((53, 0), (app.btl_pha, (int)app.q_active2));
			play.Player.Touch(480, 300);
			play.Player.Wait(2);
			Assert.Equal(54, app.btl_pha);
			Assert.True(play.Shows("タイトルへ戻りますか？"), play.Screen);
			play.Player.Touch(480, 340);
			for (int i = 0; i < 300 && app.gamPha != 7; i++) play.Player.Frame();
			play.Player.Wait(200);
			play.Player.Touch(480, 320);	// the press-to-start screen
			play.WaitFor("はじめから");
		}

		[Fact]
		public void AnItemHealsTheHeroAndLeavesTheBag()
		{
			Play play = new Play();
			play.NewGame();
			gameSystem.GameLib app = play.App;
			ShopTests.Chest(play);
			ShopTests.Shop(play, 0);
			ShopTests.Buy(play, 0);	// two of item 0 (HP +100) in the bag
			ShopTests.Buy(play, 0);
			play.Player.Key(KeyCode.Escape);
			play.Player.Wait(30);
			play.HoldTo(KeyCode.DownArrow, 11, 4);	// through the gap (12,5) and round the start cell (8,8)
			play.HoldTo(KeyCode.RightArrow, 12, 4);
			play.HoldTo(KeyCode.DownArrow, 12, 9);
			play.HoldTo(KeyCode.LeftArrow, 8, 9);
			play.WalkToField();
			WalkToBattle(play, app);
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = 10;
			Press(play, KeyCode.DownArrow);	// アイテム (below こうげき)
			Press(play, KeyCode.Return);
			Assert.True(play.Shows("低級きずぐすり　2"), play.Screen);
			Assert.Equal(2, (int)app.btl_com_pha);
			Press(play, KeyCode.Return);	// the first item
			Assert.Equal(6, app.btl_pha);	// on a member
			int t0 = app.btl_all_trun;
			Press(play, KeyCode.Return);	// the hero
			bool used = false;
			for (int i = 0; i < 400 && app.btl_all_trun == t0 && app.gamPha == 34; i++) {
				play.Player.Frame();
				used |= play.Shows("エイブラムは低級きずぐすりをつかった");
			}
			Assert.True(used);
			Assert.Equal(1, (int)app.scr_flg[660 + 0]);
			// +100 up to the maximum 30, less the enemies' blows of the turn (under 20)
			Assert.InRange(app.btl_chr_hp[0], 11, 30);
		}

		// ---- rules the jobs rest on ----

		[Fact]
		public void GuardHalvesTheDamage()
		{
			Play play = new Play();
			gameSystem game = play.Game;
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.Return);	// ぼうぎょ
			for (int i = 0; i < 200 && (app.btl_chr_flg[0] & 1) == 0; i++) play.Player.Frame();
			Assert.True(play.Shows("エイブラムは身を守っている"), play.Screen);
			// an enemy of strength 100 on the guarding hero: half of 100 - def/2, spread 1/8
			int e = app.btl_ply_max, full = 100 - app.btl_chr_def[0] / 2;
			app.btl_chr_str[e] = 100;
			app.nor_atk_cri_flg[0] = false;
			for (int k = 0; k < 20; k++)
				Assert.InRange(game.btl_damage_get(app, e, 0, 0), full * 44 / 100 - 1, full * 56 / 100 + 1);
			app.btl_chr_flg[0] &= ~1;
			for (int k = 0; k < 20; k++)
				Assert.InRange(game.btl_damage_get(app, e, 0, 0), full * 88 / 100 - 1, full * 112 / 100 + 1);
		}

		[Fact]
		public void SleepBlocksTheActionUntilItWearsOff()
		{
			Play play = new Play();
			gameSystem game = play.Game;
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = app.btl_chr_hp_max[0] = 999;
			// the sleep ailment (status 11, bit 2048) for two turn ends
			game.btl_status_set(app, 0, 11, 100);
			Assert.True(app.attack_hit_flg);
			game.stat_counter_set(app, 0, 4, 2, 2);
			int[] hp = Enumerable.Range(app.btl_ply_max, 3).Select(i => app.btl_chr_hp[i]).ToArray();
			// this turn's command was asked already: it is dropped when its turn comes
			Press(play, KeyCode.Return);
			Press(play, KeyCode.Return);
			play.WaitFor("エイブラムはうごけない！", 300);
			int asked = 0;
			for (int i = 0; i < 600 && app.btl_all_trun < 3; i++) {
				if (app.btl_pha == 2) asked++;
				play.Player.Frame();
			}
			Assert.Equal(0, asked);
			Assert.Equal(hp, Enumerable.Range(app.btl_ply_max, 3).Select(i => app.btl_chr_hp[i]).ToArray());
			// awake from the third turn: asked for a command again
			for (int i = 0; i < 300 && app.btl_pha != 2; i++) play.Player.Frame();
			Assert.Equal(2, app.btl_pha);
			Assert.Equal(0, app.btl_chr_stat[0] & 2048);
		}

		[Fact]
		public void AFallenEnemyNoLongerActs()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			int e = app.btl_ply_max;	// スライム
			app.btl_chr_hp[e] = app.btl_chr_hp_write[e] = 1;
			app.btl_chr_agl[0] = 100;	// the hero first
			bool dead = false;
			for (int i = 0; i < 600 && app.btl_all_trun < 3 && app.gamPha == 34; i++) {
				if (app.btl_pha == 2 || app.btl_pha == 7) play.Player.Key(KeyCode.Return, 1); else play.Player.Frame();
				if (app.btl_chr_hp[e] <= 0) dead = true;
				if (dead && app.btl_pha == 32) Assert.NotEqual(e, (int)app.btl_act_que_tbl[0]);
			}
			Assert.True(dead);
		}


		[Fact]
		public void AnEventBattleRefusesEscapeAndLetsTheMessageGoOn()
		{
			Play play = new Play();
			play.NewGame();
			gameSystem.GameLib app = play.App;
			// the village man at (14,9) says "A monster! Fight!\G(G=0)": a step down, right until
			// he blocks the way, talk
			play.HoldTo(KeyCode.DownArrow, 8, 9);
			play.HoldTo(KeyCode.RightArrow, 13, 9);
			Press(play, KeyCode.Return);
			for (int i = 0; i < 300 && !(app.gamPha == 34 && app.btl_pha == 2); i++) play.Player.Frame();
			Assert.Equal((34, 2), (app.gamPha, app.btl_pha));
			Assert.False(app.btl_esc_flg);
			Assert.False(play.Shows("にげる"), play.Screen);
			Press(play, KeyCode.UpArrow);
			Press(play, KeyCode.Return);
			Assert.NotEqual(49, app.btl_pha);	// no escape question
			FightWithReturn(play, app);
			play.WaitFor("戦闘に勝利した！", 100);
			Press(play, KeyCode.Return);
			for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			Assert.Equal(13, app.gamPha);
			play.WalkAndOpenMenu(KeyCode.LeftArrow, 12, 9);	// the message went on to its end
		}

		[Fact]
		public void ASkillFromTheListSpendsMpAndHurtsTheEnemy()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			int e = app.btl_ply_max, hp = app.btl_chr_hp[e], sp = app.btl_chr_sp[0];
			app.btl_chr_agl[0] = 100;	// the hero first
			Press(play, KeyCode.LeftArrow);	// スキル
			Press(play, KeyCode.Return);
			Assert.True(play.Shows("ファイア　ＭＰ3"), play.Screen);
			Press(play, KeyCode.Return);	// the skill
			Assert.Equal(7, app.btl_pha);	// on an enemy
			Press(play, KeyCode.Return);	// スライム
			bool used = false;
			for (int i = 0; i < 300 && app.btl_chr_sp[0] == sp; i++) {
				play.Player.Frame();
				used |= play.Shows("エイブラムのファイア！");
			}
			for (int i = 0; i < 100 && app.btl_pha == 32; i++) play.Player.Frame();
			Assert.True(used || play.Shows("エイブラムのファイア！"));
			Assert.Equal(sp - 3, app.btl_chr_sp[0]);
			Assert.True(app.btl_chr_hp[e] < hp, $"enemy HP {hp} -> {app.btl_chr_hp[e]}");
		}

		static void Menu(Play play, KeyCode key)
		{
			play.Player.Key(key);
			play.Player.Wait(12);
		}

		// Opens the main menu (Y) and its tile (5 a row).
		static void Tile(Play play, int tile)
		{
			Press(play, KeyCode.Y);
			play.Player.Wait(6);
			if (tile >= 5) Press(play, KeyCode.DownArrow);
			for (int i = 0; i < tile % 5; i++) Press(play, KeyCode.RightArrow);
			Press(play, KeyCode.Return);
			play.Player.Wait(6);
		}

		[Fact]
		public void AutoBattleFollowsTheTacticsChosenInTheMenu()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			// さくせん: the whole team's row, then 防御重視で！ (the fifth tactic)
			Tile(play, 3);
			if (!play.Shows("全力で戦え！")) Press(play, KeyCode.Return);
			Assert.True(play.Shows("ぜんいん"), play.Screen);
			Menu(play, KeyCode.Return);	// ぜんいん: every member of the team
			for (int i = 0; i < 20 && app.itemIdx < 4; i++) Menu(play, KeyCode.DownArrow);
			Menu(play, KeyCode.Return);
			Assert.True(4 == app.scr_hensu[4001 + 0x6d], play.Screen);
			for (int i = 0; i < 4 && app.mnuFlg != 0; i++) { Press(play, KeyCode.Escape); play.Player.Wait(6); }
			if (app.mnuFlg != 0) Press(play, KeyCode.Y);
			play.Player.Wait(10);
			WalkToBattle(play, app);
			Assert.Equal(4, (int)app.scr_hensu[1013]);
			Press(play, KeyCode.DownArrow);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.Return);	// オート
			bool guarded = false;
			for (int i = 0; i < 3000 && app.gamPha == 34 && !guarded; i++) {
				play.Player.Frame();
				guarded = play.Shows("エイブラムは身を守っている");
			}
			Assert.True(guarded);
		}

		[Fact]
		public void PoisonHurtsAtTheTurnEnd()
		{
			Play play = new Play();
			gameSystem game = play.Game;
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = app.btl_chr_hp_max[0] = 100;
			game.btl_status_set(app, 0, 9, 100);	// どく (bit 512, counter 1)
			game.stat_counter_set(app, 0, 1, 5, 5);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.Return);	// ぼうぎょ
			int hp = app.btl_chr_hp[0];
			for (int i = 0; i < 600 && !play.Shows("エイブラムはどくのダメージをうけた"); i++) {
				hp = app.btl_chr_hp[0];
				play.Player.Frame();
			}
			Assert.Equal(hp - 10, app.btl_chr_hp[0]);	// a tenth of 100
			Assert.NotEqual(0, app.btl_chr_stat[0] & 512);	// still poisoned
		}

		[Fact]
		public void ABlowWakesASleeper()
		{
			Play play = new Play();
			gameSystem game = play.Game;
			gameSystem.GameLib app = ToField(play);
			WalkToBattle(play, app);
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = app.btl_chr_hp_max[0] = 999;
			for (int e = app.btl_ply_max; e < app.btl_chr_max; e++) app.btl_chr_str[e] = 100;
			game.btl_status_set(app, 0, 11, 100);
			game.stat_counter_set(app, 0, 4, 9, 9);
			Press(play, KeyCode.Return);
			Press(play, KeyCode.Return);
			for (int i = 0; i < 400 && app.btl_chr_hp[0] == 999; i++) play.Player.Frame();
			Assert.True(app.btl_chr_hp[0] < 999);
			Assert.Equal(0, app.btl_chr_stat[0] & 2048);
		}

		// スライム (in every battle of group 0) drops 低級ハーブ at 50% (monster_tbl columns 11, 12):
		// the bag holds one within a few won battles, and the result says so.
		[Fact]
		public void TheSlimeDropsAHerbWithinAFewBattles()
		{
			Play play = new Play();
			gameSystem.GameLib app = ToField(play);
			bool said = false;
			for (int n = 0; n < 5 && app.scr_flg[660 + 5] == 0; n++) {
				WalkToBattle(play, app);
				FightWithReturn(play, app);
				play.WaitFor("戦闘に勝利した！", 100);
				said = play.Shows("アイテムを手に入れた");
				Press(play, KeyCode.Return);
				for (int i = 0; i < 200 && app.gamPha != 13; i++) play.Player.Frame();
			}
			Assert.Equal(1, app.scr_flg[660 + 5]);
			Assert.True(said);
		}

		// The field's east (columns 11 and up) meets group 1: ポイズンスライム acts with its skill
		// ドクアーダ (monster_tbl column 15, the enemy skill command), which poisons at 50%.
		[Fact]
		public void TheFieldsEastMeetsTheSlimeWhoseSkillPoisons()
		{
			Play play = new Play();
			play.NewGame();
			play.WalkToField(12);
			gameSystem.GameLib app = play.App;
			WalkToBattle(play, app);
			Assert.True(play.Shows("ポイズンスライム"), play.Screen);
			for (int i = 0; i < 3000 && app.gamPha == 34 && (app.btl_chr_stat[0] & 512) == 0; i++) {
				if (app.btl_pha == 2 || app.btl_pha == 7) play.Player.Key(KeyCode.Return, 1);
				else play.Player.Frame();
			}
			Assert.NotEqual(0, app.btl_chr_stat[0] & 512);
			Assert.True(play.Shows("ポイズンスライムのドクアーダ！"), play.Screen);
			// the member's state beside its line (sys_stat_ico_draw), and each living enemy's HP bar
			// (emy_hp_bar_draw: its black ground at x 184 of the 720x480 game)
			play.Player.Wait(1);
			Assert.True(play.Shows("どく"), play.Screen);
			int living = Enumerable.Range(app.btl_ply_max, app.btl_chr_max - app.btl_ply_max).Count(i => app.btl_chr_hp[i] > 0);
			Assert.Equal(living, FrameRecord.Images.Count(e => System.Math.Abs(e.Rect.x - 184 * 4 / 3f) < 1 && e.Color.r + e.Color.g + e.Color.b == 0));
		}

		[Fact]
		public void SwapBringsInTheOtherTeam()
		{
			Play play = new Play();
			play.NewGame();
			play.Member1Joins();	// team 2
			play.WalkToField();
			gameSystem.GameLib app = play.App;
			WalkToBattle(play, app);
			Assert.Equal(2, (int)app.btl_party_max);
			Press(play, KeyCode.DownArrow);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.LeftArrow);
			Press(play, KeyCode.Return);	// いれかえ
			Assert.True(51 == app.btl_pha, app.btl_pha + " " + app.selBtlBk + "\n" + play.Screen);
			Assert.True(play.Shows("チーム２と交代"), play.Screen);
			Press(play, KeyCode.Return);
			play.Player.Wait(4);
			Assert.Equal(1, (int)app.btl_active_party);
			Assert.Equal(2, app.btl_pha);
			string name = play.Game.emy_name_get(app, 0);
			Assert.NotEqual("エイブラム", name);
			Assert.Contains(play.Player.Screen(), l => l.Contains(name + "　ＨＰ"));
			Assert.True(app.btl_change_flg);	// once a turn
		}

	}
}
