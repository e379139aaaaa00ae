using UnityEngine;

// 全体から参照するワーク・定義
namespace Glb
{
	public static class Wk
	{
		public static gameSystem game_system;	// ゲーム本体
		public static Camera main_camera;		// メインカメラ
		public static int mv_req_flg;			// ムービー再生要求
		public static int mv_nexus_flg;			// 0:AspectFill 他:Fill
	}

	public static class Def
	{
		public const int SPR_BLEND_NORMAL = 0;	// 通常合成
		public const int SPR_BLEND_ADD = 1;		// 加算合成
	}
}

namespace glb_Def
{
}
