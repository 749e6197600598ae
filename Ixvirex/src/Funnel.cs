/*
 * Forwards funnel milestones to the platform layer as integer node ids. The static constructor
 * runs before Funnel is first used, so the device's system memory size is reported before any user
 * id or node is sent.
 */
using UnityEngine;

public static class Funnel {
	static Funnel() {
		Platform.setFunnelMemorySize (SystemInfo.systemMemorySize);
	}

	public static void SetUserId(string userId) {
		Platform.setFunnelUserId (userId);
	}

	public static void Log(Node node, bool once = false) {
		Platform.logFunnel ((int)node);
	}

	/// <summary>
	/// Each node is sent by its numeric value, so changing a number changes what gets reported.
	/// </summary>
	public enum Node {
		open_app = 1,
		file_downloaded_end = 2,
		login_success = 3,
		new_player_first_battle_start = 4,
		new_player_first_battle_result = 5,
		new_player_first_battle_end = 6,
		new_player_begin_create_player = 7,
		new_player_end_create_player = 8,
		player_battle_start = 10,
		player_battle_end = 11,
		player_battle_start_2 = 12,
		player_battle_end_2 = 13,
		player_battle_start_3 = 14,
		player_battle_end_3 = 15,
		game_match_success = 16,
		download_game_asset_end = 17,
		enter_game_scene_success = 18,
		connect_judge_success = 19,
		game_judge_ready = 20,
		game_player_ready = 21,
		new_player_show_dialog_ask_auto_join = 23,
		new_player_dialog_send_auto_join = 24,
		new_player_non_ai_auto_join_received = 25,
		Join_game_info_error = 26,
		refresh_player_info = 35,
		prepare_game_Start = 36,
	}
}
