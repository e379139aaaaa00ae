/*
 * Declares a nested data holder in gameSystem made only of public fields with no methods, plus a
 * private delegate type for methods that take a GameLib.
 */
using UnityEngine;

public partial class gameSystem
{
    //====== キータイプ ======
    public class KATAMUKI_KEY
    {

        /// <summary>
        /// The three KATAMUKI fields are created with each instance, so they start non-null; every
        /// other field starts at zero.
        /// </summary>
        public KATAMUKI _katamuki_key_pos         = new KATAMUKI();
        public KATAMUKI _katamuki_key_pos_old     = new KATAMUKI();
        public KATAMUKI _katamuki_key_move_spd = new KATAMUKI();
        public long _katamuki_key;

        public int _key_asobix           ;
        public int _key_asobiy;

        // 基本角値
        public short base_degx;
        public short base_degy;
        public short base_degz;

        // 移動値
        public short nor_degx;
        /// <summary>
        /// The angle fields are shorts, so each holds only -32768 through 32767.
        /// </summary>
        public short nor_degy;
        public short nor_degz;
        public short now_degx;
        public short now_degy;
        public short now_degz;
        public short mv_degx;
        public short mv_degy;
        public short mv_degz;
        public short spd_degx;
        public short spd_degy;
        public short spd_degz;

        public short _katamuki_power_right_left;
        public short _katamuki_power_up_down  ;
    }

    // 汎用関数ポインタクラス
    private delegate void Delegate(GameLib app);
}
