/*
 * Turns each frame's Unity touch or mouse input into per-pointer press, release and move events,
 * and runs one game frame around them. onTouchEvent converts screen positions to view coordinates
 * and gives each touch one of three pointer slots. It then calls onTouchEventSub, which drops tiny
 * moves, maps the point into canvas space and appends a typed record to the sys_touch_on_buff
 * ring. A slot counts as down while old_mv_x holds a value other than -1. game_exec calls
 * onTouchEvent only when not_render_flg is 0, then runs the key, sound and purchase-plugin steps,
 * moves gameMode through its start-up states and lays out on-screen key areas.
 */
using UnityEngine;
public partial class gameSystem{
	public void onTouchEvent(){
		int num = 0;
		int num2 = -1;
		// Position caches are reset to -1 at the start of every call, so touch_pos_* only hold
		// values set during this frame.
		this.touch_pos_clr();
		this.flick_end_flg = 0;
		// Escape takes priority over Menu; the other key check runs only when neither was pressed
		// this frame.
		if(Input.GetKeyDown(KeyCode.Escape)){
			this.onKeyEventBack(0);
		}else if(Input.GetKeyDown(KeyCode.Menu)){
			this.onKeyEventMenu();
		}else{
			this.icade_key_event_chk();
		}
		int num3 = 0;
		int num4 = 0;
		if(num == 0){
			// Only three slots exist, so the count is capped at 3 for the later loops, and the
			// first loop breaks at i >= 3 for the same reason.
			int touchCount = Input.touchCount;
			if(touchCount > 3){
				touchCount = 3;
			}
			for(int i = 0;i < Input.touchCount;i++){
				if(i >= 3){
					break;
				}
				Touch touch = Input.GetTouch(i);
				int num5 = i;
				num3 = (int)touch.position.x;
				num4 = (int)touch.position.y;
				// Unity gives y from the bottom, and flipping against pixelHeight moves the origin
				// to the top. When screen_rotate is nonzero, x is mirrored and the second y flip
				// undoes the first: with H=640 and y=100, y becomes 540 and then 100 again.
				num4 = (int)((float)this.camera.pixelHeight - (float)num4);
				if(this.screen_rotate != 0){
					num3 = (int)((float)this.camera.pixelWidth - (float)num3);
					num4 = (int)((float)this.camera.pixelHeight - (float)num4);
				}
				// Screen pixels become view coordinates by subtracting the view offset and
				// dividing by view_scale. For example, x=500, view_x=20 and scale 2 give 240.
				gameSystem.key_newx[i] = (int)(((float)num3 - this.view_x) / this.view_scale);
				gameSystem.key_newy[i] = (int)(((float)num4 - this.view_y) / this.view_scale);
				// These values go to getPointerId as its last two arguments: 0 and 80 while the
				// finger moves, 26 and 26 in any other phase.
				int num6 = 0;
				int num7 = 80;
				if(touch.phase != TouchPhase.Moved){
					num6 = 26;
					num7 = 26;
				}
				// With sys_save[18] at 0, a fingerId below 3 is used directly as the slot. Higher
				// ids are looked up by position, with the tolerances multiplied by 1 and then 2
				// until a result other than -1 comes back. If none does, slot 2 is used, so this
				// path always yields a slot. The other path can leave -1.
				if(this.gameLibWork.sys_save[18] == 0){
					gameSystem.key_newidx[i] = touch.fingerId;
					if(gameSystem.key_newidx[i] >= 3){
						int num8 = 1;
						gameSystem.key_newidx[i] = -1;
						while(gameSystem.key_newidx[i] == -1 && num8 < 3){
							gameSystem.key_newidx[i] = this.getPointerId(gameSystem.key_newx[i], gameSystem.key_newy[i], num6 * num8, num7 * num8);
							num8++;
						}
					}
					if(gameSystem.key_newidx[i] == -1){
						gameSystem.key_newidx[i] = 2;
					}
				}else{
					gameSystem.key_newidx[i] = this.getPointerId(gameSystem.key_newx[i], gameSystem.key_newy[i], num6, num7);
				}
			}
			// Second pass: each touch's phase produces press or release events, and then the other
			// touches get move events.
			for(int j = 0;j < touchCount;j++){
				int num5 = j;
				Touch touch2 = Input.GetTouch(j);
				switch(touch2.phase){
					case TouchPhase.Began:
					case TouchPhase.Stationary:
						// Flags are set for every touch index that got a slot. A press (ev 0) goes
						// out for each one whose slot is not yet down. sys_key_old_cnt starts at
						// -1 from init, so it is raised to 0 before counting presses.
						for(int k = 0;k < 3;k++){
							gameSystem.key_flgp[k] = 0;
						}
						for(int k = 0;k < touchCount;k++){
							num3 = gameSystem.key_newx[k];
							num4 = gameSystem.key_newy[k];
							int num9 = gameSystem.key_newidx[k];
							if(num9 != -1){
								gameSystem.key_flgp[k] = 1;
							}
						}
						if((long)gameSystem.sys_key_old_cnt < 0L){
							gameSystem.sys_key_old_cnt = 0L;
						}
						for(int k = 0;k < 3;k++){
							if(gameSystem.key_flgp[k] != 0 && this.old_mv_x[gameSystem.key_newidx[k]] == -1){
								this.onTouchEventSub(gameSystem.key_newidx[k],gameSystem.key_newx[k],gameSystem.key_newy[k],0);
								gameSystem.sys_key_old_cnt += 1L;
							}
						}
						// Only the first two touches update touch_pos. first_touch_pos is written
						// only on Began.
						if(j < 2){
							this.set_touch_pos(gameSystem.key_newidx[j],gameSystem.key_newx[j],gameSystem.key_newy[j]);
							if(touch2.phase == TouchPhase.Began){
								this.set_first_touch_pos(gameSystem.key_newidx[j],gameSystem.key_newx[j],gameSystem.key_newy[j]);
							}
						}
						break;
					case TouchPhase.Ended:
					case TouchPhase.Canceled:{
						// num10 keeps the count because the release loop decrements touchCount.
						// The reduced value is stored in sys_key_old_cnt, and then the count is
						// restored.
						int num10 = touchCount;
						// When at least as many presses were counted as there are touches now,
						// flags start at 1 and are cleared for each index that has a slot. The
						// ending touch's slot is then flagged again. Each flagged slot that is
						// still down is released at its last stored position.
						if((long)gameSystem.sys_key_old_cnt >= (long)touchCount){
							for(int k = 0;k < 3;k++){
								gameSystem.key_flgp[k] = 1;
							}
							for(int k = 0;k < touchCount;k++){
								num3 = gameSystem.key_newx[k];
								num4 = gameSystem.key_newy[k];
								int num9 = gameSystem.key_newidx[k];
								if(num9 != -1){
									gameSystem.key_flgp[k] = 0;
								}
							}
							if(gameSystem.key_newidx[num5] != -1){
								gameSystem.key_flgp[gameSystem.key_newidx[num5]] = 1;
							}
							for(int k = 0;k < 3;k++){
								if(gameSystem.key_flgp[k] != 0 && gameSystem.key_newidx[k] != -1 && this.old_mv_x[gameSystem.key_newidx[k]] != -1){
									this.onTouchEventSub(gameSystem.key_newidx[k],this.old_mv_x[gameSystem.key_newidx[k]],this.old_mv_y[gameSystem.key_newidx[k]],1);
									touchCount--;
								}
							}
						}else{
							// Fewer presses were counted than there are touches, so only the
							// ending touch's own slot is released, and only if it is down.
							int num9 = gameSystem.key_newidx[num5];
							if(num9 != -1 && this.old_mv_x[num9] != -1){
								this.onTouchEventSub(num9,this.old_mv_x[num9],this.old_mv_y[num9],1);
							}
						}
						// Example: with two touches and one release, sys_key_old_cnt becomes 1.
						this.set_last_touch_pos(gameSystem.key_newidx[j],gameSystem.key_newx[j],gameSystem.key_newy[j]);
						gameSystem.sys_key_old_cnt = (long)touchCount;
						touchCount = num10;
						break;
					}
				}
				// For a Moved touch nothing is skipped below. Otherwise the touch just handled as
				// a press or release is skipped, so it does not also get a move.
				if(touch2.phase == TouchPhase.Moved){
					num5 = -1;
				}
				for(int k = 0;k < touchCount;k++){
					if(gameSystem.key_newidx[k] != -1){
						num3 = gameSystem.key_newx[k];
						num4 = gameSystem.key_newy[k];
						int num9 = gameSystem.key_newidx[k];
						if(k != num5 && this.old_mv_x[num9] != -1){
							// A move (ev 2) is sent when the position changed or the phase is
							// Moved. onTouchEventSub can still drop moves under 3 units.
							if(this.old_mv_x[num9] != num3 || this.old_mv_y[num9] != num4 || touch2.phase == TouchPhase.Moved){
								this.onTouchEventSub(num9,num3,num4,2);
								if(k < 2){
									this.set_touch_pos(gameSystem.key_newidx[k],gameSystem.key_newx[k],gameSystem.key_newy[k]);
								}
							}
						}
					}
				}
			}
			// Pinch compares the pixel distance between the first two touches with a baseline;
			// 9999 means no baseline yet. From state 0, a change over 50 px in either direction
			// enters state 1 and clears positions. While pinching, growth over 3 px gives state 3,
			// shrinking over 3 px gives 2, and anything else gives 1. Example: old 200 and new 205
			// give 3.
			if(Input.touchCount >= 2){
				Touch touch3 = Input.GetTouch(0);
				Touch touch4 = Input.GetTouch(1);
				this.pinch_dist = Vector2.Distance(touch3.position,touch4.position);
				if(this.pinch_old_dist != 9999f){
					float num11 = this.pinch_dist - this.pinch_old_dist;
					if(this.pinch_flg == 0){
						if(num11 < 0f){
							num11 *= -1f;
						}
						if(num11 > 50f){
							this.pinch_flg = 1;
							this.touch_pos_clr();
						}
					}else if(num11 > 3f){
						this.pinch_flg = 3;
					}else if(num11 < -3f){
						this.pinch_flg = 2;
					}else{
						this.pinch_flg = 1;
					}
				}
				// While pinching, the baseline follows every frame. In state 0 only the first
				// sample is kept, so the 50 px change is measured from where the fingers started.
				if(this.pinch_flg != 0 || this.pinch_old_dist == 9999f){
					this.pinch_old_dist = this.pinch_dist;
				}
			}else{
				// Falling below two touches ends the pinch, clears positions if one was active and
				// drops the baseline.
				if(this.pinch_flg != 0){
					this.touch_pos_clr();
				}
				this.pinch_flg = 0;
				this.pinch_old_dist = 9999f;
			}
		}else if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0)){
			int num5 = 0;
			int num12 = 1;
			int num6 = 0;
			int num7 = 80;
			if(!Input.GetMouseButton(0)){
				num6 = 26;
				num7 = 26;
			}
			num3 = (int)Input.mousePosition.x;
			num4 = (int)Input.mousePosition.y;
			num4 = (int)((float)this.camera.pixelHeight - (float)num4);
			if(this.screen_rotate != 0){
				num3 = (int)((float)this.camera.pixelWidth - (float)num3);
				num4 = (int)((float)this.camera.pixelHeight - (float)num4);
			}
			gameSystem.key_newx[num5] = (int)(((float)num3 - this.view_x) / this.view_scale);
			gameSystem.key_newy[num5] = (int)(((float)num4 - this.view_y) / this.view_scale);
			if(this.gameLibWork.sys_save[18] == 0){
				gameSystem.key_newidx[num5] = 0;
				if(gameSystem.key_newidx[num5] >= 3){
					gameSystem.key_newidx[num5] = this.getPointerId(gameSystem.key_newx[num5],gameSystem.key_newy[num5],num6,num7);
				}
			}else{
				gameSystem.key_newidx[num5] = this.getPointerId(gameSystem.key_newx[num5],gameSystem.key_newy[num5],num6,num7);
			}
			if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0)){
				num5 = 0;
				for(int j = 0;j < 3;j++){
					gameSystem.key_flgp[j] = 0;
				}
				for(int k = 0;k < num12;k++){
					num3 = gameSystem.key_newx[k];
					num4 = gameSystem.key_newy[k];
					int num13 = gameSystem.key_newidx[k];
					if(num13 != -1){
						gameSystem.key_flgp[num13] = 1;
					}
				}
				if((long)gameSystem.sys_key_old_cnt < 0L){
					gameSystem.sys_key_old_cnt = 0L;
				}
				num5 = 0;
				for(int j = 0;j < 3;j++){
					// Here the flags and old_mv_x are indexed by the slot id itself.
					if(gameSystem.key_flgp[j] != 0 && this.old_mv_x[j] == -1){
						this.onTouchEventSub(j,gameSystem.key_newx[j],gameSystem.key_newy[j],0);
						gameSystem.sys_key_old_cnt += 1L;
					}
				}
				this.set_touch_pos(gameSystem.key_newidx[0],gameSystem.key_newx[0],gameSystem.key_newy[0]);
				if(Input.GetMouseButtonDown(0)){
					this.set_first_touch_pos(gameSystem.key_newidx[0],gameSystem.key_newx[0],gameSystem.key_newy[0]);
				}
			}else if(Input.GetMouseButtonUp(0)){
				int num14 = num12;
				if((long)gameSystem.sys_key_old_cnt >= (long)num12){
					num5 = 0;
					for(int j = 0;j < 3;j++){
						gameSystem.key_flgp[j] = 1;
					}
					for(int k = 0;k < num12;k++){
						num3 = gameSystem.key_newx[k];
						num4 = gameSystem.key_newy[k];
						int num13 = gameSystem.key_newidx[k];
						if(num13 != -1){
							gameSystem.key_flgp[num13] = 0;
						}
					}
					if(gameSystem.key_newidx[num5] != -1){
						gameSystem.key_flgp[gameSystem.key_newidx[num5]] = 1;
					}
					num5 = 0;
					for(int j = 0;j < 3;j++){
						if(gameSystem.key_flgp[j] != 0 && this.old_mv_x[j] != -1){
							this.onTouchEventSub(j,this.old_mv_x[j],this.old_mv_y[j],1);
							num12--;
						}
					}
				}else{
					int num13 = gameSystem.key_newidx[num5];
					if(num13 != -1 && this.old_mv_x[num13] != -1){
						this.onTouchEventSub(num13,this.old_mv_x[num13],this.old_mv_y[num13],1);
					}
				}
				this.set_last_touch_pos(gameSystem.key_newidx[0],gameSystem.key_newx[0],gameSystem.key_newy[0]);
				gameSystem.sys_key_old_cnt = (long)num12;
				num12 = num14;
			}
			if(Input.GetMouseButton(0)){
				num5 = -1;
			}
			// On the release frame num5 stays 0, so the pointer gets no move. While the button is
			// held it is -1 and moves go out.
			for(int l = 0;l < num12;l++){
				if(gameSystem.key_newidx[l] != -1){
					num3 = gameSystem.key_newx[l];
					num4 = gameSystem.key_newy[l];
					int num13 = gameSystem.key_newidx[l];
					if(l != num5 && this.old_mv_x[num13] != -1){
						if(this.old_mv_x[num13] != num3 || this.old_mv_y[num13] != num4){
							this.onTouchEventSub(num13,num3,num4,2);
						}
					}
					if(l == 0){
						this.set_touch_pos(gameSystem.key_newidx[l],gameSystem.key_newx[l],gameSystem.key_newy[l]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Records one pointer event. onTouchEvent passes ev 0 on press, 1 on release and 2 on move.
	/// </summary>
	public void onTouchEventSub(int idx,int x,int y,int ev){
		// Moves under 3 units on both axes return before old_mv is updated. A slow drag therefore
		// builds up until it crosses 3. For example, from (100,100), (102,101) is dropped and
		// (103,100) passes.
		if(ev == 2){
			int num = this.old_mv_x[idx] - x;
			int num2 = this.old_mv_y[idx] - y;
			if(num < 0){
				num *= -1;
			}
			if(num2 < 0){
				num2 *= -1;
			}
			if(num < 3 && num2 < 3){
				return;
			}
		}
		// old_mv keeps view coordinates; old_mv_x2/old_mv_y2 get the canvas coordinates below.
		this.old_mv_x[idx] = x;
		this.old_mv_y[idx] = y;
		// At 180 degrees the offset is computed once, while calac_key_x still holds -9999, as the
		// sys size minus offset plus touch-screen size. The point is then mirrored inside the
		// touch screen. Other rotations only subtract the offsets.
		if((double)this.canvas_rotate == 180.0){
			if(this.calac_key_x == -9999){
				this.calac_key_x = this.sys_width - (this.touch_offwidth + this.touch_screen_width);
				this.calac_key_y = this.sys_height - (this.touch_offheight + this.touch_screen_height);
			}
			x -= this.calac_key_x;
			y -= this.calac_key_y;
			x = this.touch_screen_width - x;
			y = this.touch_screen_height - y;
		}else{
			x -= this.touch_offwidth;
			y -= this.touch_offheight;
		}
		x = (int)((float)x / this.canvas_scale);
		y = (int)((float)y / this.canvas_scale);
		this.old_mv_x2[idx] = x;
		this.old_mv_y2[idx] = y;
		// Writes go to the current ring index of buffer sys_touch_swap, and the index wraps modulo
		// SYS_TOUCH_MAX. A full ring overwrites the oldest record.
		int num3 = gameSystem.sys_touch_on_cnt[gameSystem.sys_touch_swap];
		gameSystem.sys_touch_on_cnt[gameSystem.sys_touch_swap] = (gameSystem.sys_touch_on_cnt[gameSystem.sys_touch_swap] + 1) % gameSystem.SYS_TOUCH_MAX;
		// Record type codes: a press stores 0, a release stores 2 and a move stores 1. A release
		// resets all four slot values to -1, so the next contact is treated as a press.
		switch(ev){
			case 0:
				this.shared_data.touch_sensor_flg = 1;
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,0] = 0;
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,1] = x;
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,2] = y;
				break;
			case 1:
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,0] = 2;
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,1] = x;
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,2] = y;
				this.old_mv_x[idx] = -1;
				this.old_mv_y[idx] = -1;
				this.old_mv_x2[idx] = -1;
				this.old_mv_y2[idx] = -1;
				break;
			case 2:
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,0] = 1;
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,1] = x;
				gameSystem.sys_touch_on_buff[gameSystem.sys_touch_swap,num3,2] = y;
				break;
		}
	}
	/// <summary>
	/// Clamps to 0..disp_width and 0..disp_height; for example, x=-5 is stored as 0. The two
	/// methods below apply the same clamp to last and first positions.
	/// </summary>
	public void set_touch_pos(int idx,int x,int y){
		this.touch_pos_x[idx] = x;
		this.touch_pos_y[idx] = y;
		if(this.touch_pos_x[idx] < 0){
			this.touch_pos_x[idx] = 0;
		}else if(this.touch_pos_x[idx] > this.disp_width){
			this.touch_pos_x[idx] = this.disp_width;
		}
		if(this.touch_pos_y[idx] < 0){
			this.touch_pos_y[idx] = 0;
		}else if(this.touch_pos_y[idx] > this.disp_height){
			this.touch_pos_y[idx] = this.disp_height;
		}
	}
	public void set_last_touch_pos(int idx,int x,int y){
		this.last_touch_pos_x[idx] = x;
		this.last_touch_pos_y[idx] = y;
		if(this.last_touch_pos_x[idx] < 0){
			this.last_touch_pos_x[idx] = 0;
		}else if(this.last_touch_pos_x[idx] > this.disp_width){
			this.last_touch_pos_x[idx] = this.disp_width;
		}
		if(this.last_touch_pos_y[idx] < 0){
			this.last_touch_pos_y[idx] = 0;
		}else if(this.last_touch_pos_y[idx] > this.disp_height){
			this.last_touch_pos_y[idx] = this.disp_height;
		}
	}
	public void set_first_touch_pos(int idx,int x,int y){
		this.first_touch_pos_x[idx] = x;
		this.first_touch_pos_y[idx] = y;
		if(this.first_touch_pos_x[idx] < 0){
			this.first_touch_pos_x[idx] = 0;
		}else if(this.first_touch_pos_x[idx] > this.disp_width){
			this.first_touch_pos_x[idx] = this.disp_width;
		}
		if(this.first_touch_pos_y[idx] < 0){
			this.first_touch_pos_y[idx] = 0;
		}else if(this.first_touch_pos_y[idx] > this.disp_height){
			this.first_touch_pos_y[idx] = this.disp_height;
		}
	}
	/// <summary>
	/// -1 in all three slots means no position this frame.
	/// </summary>
	public void touch_pos_clr(){
		for(int i = 0;i < 3;i++){
			this.touch_pos_x[i] = -1;
			this.touch_pos_y[i] = -1;
			this.last_touch_pos_x[i] = -1;
			this.last_touch_pos_y[i] = -1;
			this.first_touch_pos_x[i] = -1;
			this.first_touch_pos_y[i] = -1;
		}
	}
	/// <summary>
	/// Called once from the gameMode 0 start-up step.
	/// </summary>
	public void priritec_kakin_init(){
		Binding.priritec_point_max_set(13000);
	}
	/// <summary>
	/// Runs one frame. Touch handling is skipped while not_flip_cnt_ctrl has set not_render_flg.
	/// The sys_key_req(-2...) call comes before this frame's key areas, and the (-3) call after
	/// them.
	/// </summary>
	public void game_exec(){
		int num = 0;
		if(this.not_render_flg == 0){
			this.onTouchEvent();
			this.double_touch_ctrl();
		}
		Slb.SndDrv.snd_drv_ctrl();
		this.sys_touch_ctrl();
		this.key_ctrl();
		this.icade_key_ctrl();
		sys_key_req(-2,-1,-1,-1,-1,0,0);
		this.drag_area_reset();
		// State 8 holds the frame here until no pause is pending and priritec_point_dialog returns
		// -1. The points are then applied, the plugin ends and the state drops to 0. While a pause
		// is pending, the screen is filled and the frame ends.
		if(this.kakin_req_flg == 8){
			if(GSYS.next_pause_wait == 0 && GSYS.next_pause_on == 0){
				if(Binding.priritec_point_dialog() != -1){
					return;
				}
				int point = Binding.user_priritec_point_add_get();
				kakin_point_set(this.gameLibWork,point);
				if(this.admob_cancel_item_buy_chk == 1){
					if(ad_disable_chk()){
						analytics_send_idx(this.gameLibWork,55,1L);
					}
					this.admob_cancel_item_buy_chk = 0;
				}
				if(ad_disable_chk()){
					ad_banner_hide(this.gameLibWork);
				}
				gameSystem.first_exec_flg = 2;
				Binding.priritec_plugin_end();
				this.kakin_req_flg = 0;
			}else{
				this.fillRectRGB(0,0,this.screen_width,this.screen_height,-16777216,-1,1);
				return;
			}
		}
		// paint runs only when there is no request or an answer or cancel flag is set. Requests 6
		// and 7 start the plugin and move to 8, which the branch above then waits on. Any other
		// nonzero value ends the plugin.
		if(this.kakin_req_flg == 0 || this.kakin_ans_flg != 0 || this.kakin_cancel_flg != 0){
			paint(this.gameLibWork);
		}else if(this.kakin_req_flg == 6){
			this.kakin_req_flg = 8;
			this.admob_cancel_item_buy_chk = 1;
			if(ad_disable_chk()){
				this.admob_cancel_item_buy_chk = 0;
			}
			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		}else if(this.kakin_req_flg == 7){
			this.kakin_req_flg = 8;
			this.admob_cancel_item_buy_chk = 0;
			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();
		}else if(this.kakin_req_flg != 0){
			Binding.priritec_plugin_end();
			this.kakin_req_flg = 0;
		}
		this.vib_ctrl();
		jingle_play_chk();
		// Start-up: 0 runs one-time init and goes to 1, 1 and 2 go to 3, and 3 sets not_flip_cnt
		// to 2 and goes to 4. From 4 on, the default case runs every frame.
		switch(gameSystem.gameWork.gameMode){
			case 0:
				this.shared_data.sys_window_flg = 32;
				this.shared_data.syswindow_key_on_wait = 0;
				this.shared_data.crack_flg = crack_chk();
				this.model_name = Binding.model_name_get();
				this.xplay_ctrl_init();
				notify_ctrl_init();
				this.priritec_kakin_init();
				gameSystem.gameWork.gameMode = 1;
				break;
			case 1:
			case 2:
				gameSystem.gameWork.gameMode = 3;
				break;
			case 3:
				this.gameLibWork.not_flip_cnt = 2;
				gameSystem.gameWork.gameMode = 4;
				break;
			default:{
				num = 0;
				this.xplay_ctrl();
				int num2 = -1;
				int num3 = -1;
				if(this.shared_data.key_spr_not_draw == 0){
					// Any bit of 545 set in sys_window_flg cancels the key-on wait.
					if((this.shared_data.sys_window_flg & 545) != 0){
						this.shared_data.syswindow_key_on_wait = 0;
					}
					if(this.gameLibWork.heal_auto_pha == 0 && (this.shared_data.syswindow_key_on_wait > 0 || ((this.shared_data.sys_window_flg & 257) == 0 && ((this.shared_data.sys_window_flg & 32) == 0 && this.shared_data.precious_menu_flg == 0 && this.shared_data.result_menu_flg == 0 && (this.shared_data.sys_window_flg & 16) != 0 || (this.shared_data.sys_window_flg & 47) == 0)))){
						int num4;
						int num5;
						int num6;
						if(select_btn_typ_get(this.gameLibWork) != 0){
							int num7 = 100;
							num4 = 566 + this.disp_size_ofs;
							num5 = 326 + this.screen_ofy;
							// With num7 at 100, the scale leaves the image size plus 40 unchanged.
							sys_key_req(10,num4,num5,((int)this.get_sys_image_size(0,0) + 40) * num7 / 100,((int)this.get_sys_image_size(0,1) + 40) * num7 / 100,1,2);
						}
						// sys_save[31] is kept up to date by xplay_ctrl. The pad area extends 60
						// units on each side of the image: with an image of 100, it starts 60
						// before num4 and is 220 wide, and with sys_save[28] at 3 the image
						// becomes 120.
						if(this.gameLibWork.sys_save[28] > 1 && this.gameLibWork.sys_save[31] == 0){
							if((this.shared_data.sys_window_flg & 16) != 0 && this.shared_data.syswindow_key_on_wait < 13){
								this.shared_data.syswindow_key_on_wait = 13;
							}
							int num7 = 100;
							num4 = 172;
							num5 = 127;
							if((this.gameLibWork.joy & 201L) == 0L){
								this.shared_data.key_deg = -1;
							}
							num4 = 30 + (int)this.shared_data.key_disp_ofs[0].ofsX - this.disp_size_ofs;
							num5 = 250 + (int)this.shared_data.key_disp_ofs[0].ofsY + this.screen_ofy;
							int num8 = 120;
							num6 = (int)this.get_sys_image_size(2,0);
							int num9 = (int)this.get_sys_image_size(2,1);
							if(this.gameLibWork.sys_save[28] == 3){
								num6 = num6 * 120 / 100;
								num9 = num9 * 120 / 100;
							}
							// num = 1 keeps key_deg from being reset to -1 after notify_ctrl.
							num = 1;
							sys_key_req_num_tag(0,6);
							sys_key_req(49,num4 - num8 / 2,num5 - num8 / 2,num6 + num8,num9 + num8,1,3);
							if(this.shared_data.key_deg != -1){
								int num10 = 40;
								long[] array = new long[]{
									64L,
									65L,
									1L,
									129L,
									128L,
									136L,
									8L,
									72L
								};
								for(num6 = 0;num6 < 8;num6++){
									if(this.shared_data.analog_key_dir_flg == array[num6]){
										break;
									}
								}
							}
							if(this.gameLibWork.menu_return[0] == 0){
								num2 = 12;
								num3 = 8;
								this.shared_data.menuKeyChk = 256L;
							}
						}
					}else if((this.shared_data.sys_window_flg & 1) != 0){
						// The full-screen area is shifted by the negative screen offsets so it
						// covers the whole screen.
						sys_key_req(10,-this.screen_ofx,-this.screen_ofy,this.screen_width,this.screen_height,2,2);
					}
					if(this.gameLibWork.menu_return[0] == 1){
						num2 = 11;
						num3 = 8;
						this.shared_data.menuKeyChk = 256L;
					}
				}else{
					num3 = 8;
					this.shared_data.menuKeyChk = 256L;
				}
				// -914 is ~913, so the bits of 913 are cleared every frame and must be set again
				// to last.
				this.shared_data.sys_window_flg = (this.shared_data.sys_window_flg & -914);
				if(this.shared_data.syswindow_key_on_wait > 0){
					this.shared_data.syswindow_key_on_wait += -1;
				}
				break;
			}
		}
		notify_ctrl();
		if(num == 0){
			this.shared_data.key_deg = -1;
		}
		// key_off_stop_cnt delays the -3 request by that many frames.
		if(this.shared_data.key_off_stop_cnt > 0){
			this.shared_data.key_off_stop_cnt += -1;
		}else{
			sys_key_req(-3,-1,-1,-1,-1,0,0);
		}
		this.sys_key_ctrl_end();
		this.drag_area_clr();
	}
	/// <summary>
	/// A not_flip_cnt of 2 becomes a countdown of 3, so the next three calls set not_render_flg to
	/// 1 and the fourth clears it.
	/// </summary>
	public void not_flip_cnt_ctrl(){
		this.not_render_flg = 0;
		if(this.gameLibWork.not_flip_cnt > 0){
			this.gameLibWork.not_flip_cnt_w = (short)((int)this.gameLibWork.not_flip_cnt + 1);
			this.gameLibWork.not_flip_cnt = 0;
		}
		if(this.gameLibWork.not_flip_cnt_w > 0){
			this.gameLibWork.not_flip_cnt_w -= 1;
			this.not_render_flg = 1;
		}
	}
	/// <summary>
	/// All slots are up. sys_key_old_cnt is -1 until onTouchEvent raises it to 0 on the first
	/// press.
	/// </summary>
	private void key_old_posi_work_init(){
		int i;
		for(i = 0;i < 3;i++){
			this.old_mv_x[i] = (this.old_mv_y[i] = -1);
		}
		gameSystem.old_ev_time = 0L;
		gameSystem.sys_key_old_cnt = -1L;
		gameSystem.last_mv_y = (gameSystem.last_mv_x = -1);
		gameSystem.last_mv_timer = 0;
	}
	private void obj_del_flg_ini(){
		for(int i = 0;i < 35;i++){
			this.cobj_data_del_flg[i] = false;
		}
		for(int i = 0;i < 200;i++){
			this.cobj_tex_del_flg[i] = false;
		}
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.game_btl_flg = false;
		GSYS.game_btbg_flg = false;
	}
	/// <summary>
	/// Resets back, menu and camera-shake state, then runs the input, key, object, table, canvas
	/// and menu init helpers in turn.
	/// </summary>
	public void game_sys_init(){
		gameSystem.backKeyTrg = (gameSystem.backKeyChk = 0L);
		gameSystem.backKeyPadFlg = (gameSystem.backKeyOnFlg = 0);
		gameSystem.touch_time = 0L;
		this.req_efe_idx = 0;
		this.cam_shake_time = 0;
		this.cam_shake_time2 = 0;
		this.cam_shake_set_id = -1;
		this.cam_shake_flg = false;
		this.cam_flush_flg[0] = false;
		this.cam_flush_flg[1] = false;
		this.cam_flush_flg[2] = false;
		gameSystem.menuKeyTrg = 0L;
		this.shared_data.menuKeyChk = 0L;
		this.key_old_posi_work_init();
		this.sys_key_init(480,720);
		this.sys_key_req_init();
		this.obj_del_flg_ini();
		this.gameLibWork.vib_cnt = 0;
		this.sjis_tbl_set();
		this.appCanvas(this.gameLibWork);
		this.menu_init();
		this.pinch_flg = 0;
	}
	/// <summary>
	/// Vibrates once per call and counts vib_cnt down to 0.
	/// </summary>
	public void vib_ctrl(){
		if(this.gameLibWork.vib_cnt > 0){
			Handheld.Vibrate();
			this.gameLibWork.vib_cnt--;
		}
	}
	/// <summary>
	/// Fits a 720x480 layout to the camera aspect, so the 960x640 start values are always replaced.
	/// At 16:9, 480*1.777 is about 853, giving width 853 and screen_ofx 66. At 4:3 the result is
	/// 640, under 720, giving 720x540 and screen_ofy 30.
	/// </summary>
	private void set_screen_size(){
		this.screen_width = 960;
		this.screen_height = 640;
		this.screen_ofx = 0;
		this.screen_ofy = 0;
		this.screen_rotate = 0;
		this.disp_size_ofs = 0;
		this.set_draw_ofs(0.0f,0.0f);
		float num = (float)Glb.Wk.main_camera.pixelWidth / (float)Glb.Wk.main_camera.pixelHeight;
		float num2 = 480f * num;
		if(num2 < 720f){
			float num3 = 720f / num;
			this.screen_width = 720;
			this.screen_height = (int)num3;
			this.screen_ofy = (this.screen_height - 480) / 2;
			this.set_draw_ofs(0.0f,(float)this.screen_ofy);
		}else{
			this.screen_width = (int)num2;
			this.screen_height = 480;
			this.screen_ofx = (this.screen_width - 720) / 2;
			this.disp_size_ofs = this.screen_ofx;
			this.set_draw_ofs((float)this.screen_ofx,0.0f);
		}
	}
	public int auto_sign_in_chk(){
		int result = 0;
		// Returns byte 66 of the loaded block, or 0 when data_idx_load returns 0 or less.
		if(this.data_idx_load(this.gameLibWork,this.gameLibWork.any_buff,0,256) > 0){
			result = (int)this.gameLibWork.any_buff[66];
		}
		return result;
	}
	private void xplay_ctrl_init(){
		this.xplay_flg = xplay_chk();
		this.xplay_chk_cnt = 0;
	}
	/// <summary>
	/// With xplay_flg set, xplay_key_chk is polled when the counter reaches 0 and then every 31
	/// frames, setting sys_save[31] and icade_btn_on_cnt. Without it, sys_save[31] follows whether
	/// icade_btn_on_cnt is above 0.
	/// </summary>
	private void xplay_ctrl(){
		if(this.xplay_flg != 0){
			if(this.xplay_chk_cnt == 0){
				if(xplay_key_chk() != 0){
					if(this.gameLibWork.sys_save[31] == 0){
						this.gameLibWork.sys_save[31] = 1;
					}
					this.icade_btn_on_cnt = 99999;
				}else{
					if(this.gameLibWork.sys_save[31] != 0){
						this.gameLibWork.sys_save[31] = 0;
					}
					this.icade_btn_on_cnt = 0;
				}
				this.xplay_chk_cnt = 30;
			}else{
				this.xplay_chk_cnt--;
			}
		}else if(this.icade_btn_on_cnt > 0){
			if(this.gameLibWork.sys_save[31] == 0){
				this.gameLibWork.sys_save[31] = 1;
			}
		}else if(this.gameLibWork.sys_save[31] != 0){
			this.gameLibWork.sys_save[31] = 0;
		}
	}
	private bool xplay_key_down_chk(KeyCode keycode){
		bool result = false;
		result = Input.GetKeyDown(keycode);
		return result;
	}
	private int iphone_game_controller_ctrl(){
		int result = -1;
		return result;
	}
	/// <summary>
	/// Only Android gets a prefix. Any platform not listed also stores its name in ama_key_str_back
	/// the first time.
	/// </summary>
	private string GetPlatformPrefix(){
		string text;
		switch(Application.platform){
			case RuntimePlatform.Android:
				text = "Android";
				break;
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsWebPlayer:
			case RuntimePlatform.WindowsEditor:
				text = null;
				break;
			default:
				if(this.ama_key_str_back == null){
					this.ama_key_str_back = "" + Application.platform;
				}
				text = null;
				break;
		}
		return text;
	}
	private bool Input_GetButton(int no){
		// A null result is not cached, so off Android GetPlatformPrefix runs on every call and the
		// keyboard mapping below is used.
		if(this.ama_key_str == null){
			this.ama_key_str = this.GetPlatformPrefix();
		}
		bool result;
		if(this.ama_key_str == null){
			switch(no){
				case 0:
					result = Input.GetKey(KeyCode.UpArrow);
					break;
				case 1:
					result = Input.GetKey(KeyCode.DownArrow);
					break;
				case 2:
					result = Input.GetKey(KeyCode.RightArrow);
					break;
				case 3:
					result = Input.GetKey(KeyCode.LeftArrow);
					break;
				case 4:
					result = Input.GetKey(KeyCode.A);
					break;
				case 5:
					result = Input.GetKey(KeyCode.B);
					break;
				case 6:
					result = Input.GetKey(KeyCode.X);
					break;
				case 7:
					result = Input.GetKey(KeyCode.Y);
					break;
				case 8:
					result = Input.GetKey(KeyCode.R);
					break;
				case 9:
					result = Input.GetKey(KeyCode.L);
					break;
				case 10:
					result = Input.GetKey(KeyCode.P);
					break;
				case 11:
					result = Input.GetKey(KeyCode.M);
					break;
				case 12:
					result = Input.GetKey(KeyCode.H);
					break;
				default:
					result = false;
					break;
			}
		}else if(gameSystem.sys_key_clr_time > 0){
			result = false;
		}else{
			// Buttons 4 and up are read by name as prefix plus ama_key[no], and 11 always returns
			// false here. Button 10 is an axis with a 20 percent dead zone: -0.25 gives 25 and
			// returns true.
			if(no >= 4){
				if(no != 11 && no != 10){
					if(Input.GetButton(this.ama_key_str + gameSystem.ama_key[no])){
						return true;
					}
				}else if(no == 10){
					float num = Input.GetAxisRaw(this.ama_key_str + gameSystem.ama_key[no]);
					if(num < 0f){
						num *= -1f;
					}
					num *= 100f;
					if(num >= 20f){
						return true;
					}
				}
				return false;
			}
			// Buttons 0 to 3 come from the sign of the DpadX and DpadY axes.
			float axisRaw = Input.GetAxisRaw(this.ama_key_str + "DpadX");
			float axisRaw2 = Input.GetAxisRaw(this.ama_key_str + "DpadY");
			switch(no){
				case 0:
					result = (axisRaw2 > 0f);
					break;
				case 1:
					result = (axisRaw2 < 0f);
					break;
				case 2:
					result = (axisRaw > 0f);
					break;
				case 3:
					result = (axisRaw < 0f);
					break;
				default:
					result = false;
					break;
			}
		}
		return result;
	}
}
