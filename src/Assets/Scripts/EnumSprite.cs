/// <summary>
/// Names sprite indices. Most values count up from a few explicit anchors, so inserting or removing
/// an entry shifts every later index. Callers draw sprites by casting these names to int, and some
/// add an offset to a base entry to pick a digit.
/// </summary>
public class EnumSprite
{
    /// <summary>
    /// Implicit values: SPR_BUTTON_play through SPR_big_level_font run from 13 to 22, and
    /// SPR_BUTTON_cloudsave through SPR_miniature_ventilo run from 33 to 70.
    /// </summary>
    public enum SPR
    { 
        SPR_PERCENT          =0,
        SPR_POINT,
        SPR_SPINNER, 

        /// <summary>
        /// Only the first of the ten digit sprites is named. The others are reached by adding 0 to
        /// 9, so values 4 to 12 have no names.
        /// </summary>
        SPR_CHIFFRE1 =3, // from 3 to 12

        SPR_BUTTON_play=13,
        SPR_BUTTON_music_off,
        SPR_BUTTON_music_on,
        SPR_BUTTON_sfx_off,
        SPR_BUTTON_sfx_on,        
        SPR_BUTTON_achievement,
        SPR_BUTTON_leaderboard,       

        SPR_fois,
        SPR_egal,

        SPR_big_level_font,        
        
        /// <summary>
        /// Values 23 to 31 have no names. This explicit value restarts the count.
        /// </summary>
        SPR_cible = 32,        
        
		SPR_BUTTON_cloudsave,
		SPR_BUTTON_ventilo,
		SPR_BUTTON_share,
		
		SPR_BUTTON_next_level,
		SPR_BUTTON_retry,

		SPR_etoile,
		SPR_etoile_base,
		SPR_coffre_allumette,
		
		SPR_allumette_rouge, 
		SPR_allumette_bleue, 
		SPR_allumette_rose, 
		SPR_allumette_verte, 
		SPR_allumette_orange, 

		SPR_cadeau,
		SPR_panneau, 
		
		SPR_inventaire_rouge, 
		SPR_inventaire_bleu, 
		SPR_inventaire_vert, 
		SPR_inventaire_rose, 
		SPR_inventaire_orange,
		SPR_inventaire_ventilo,
        SPR_BUTTON_left,
        SPR_BUTTON_right,
        SPR_inventaire_sticker,

        SPR_multiplicateur_1,
        SPR_multiplicateur_2,
        SPR_multiplicateur_3,
        SPR_multiplicateur_4,
        SPR_multiplicateur_frame,
        SPR_double_speed,

        SPR_BUTTON_score_social,
        SPR_BUTTON_score_public,

        SPR_miniature_red,
        SPR_miniature_blue,
        SPR_miniature_pink,
        SPR_miniature_orange,
        SPR_miniature_green,
        SPR_miniature_ventilo,
        
        /// <summary>
        /// The stickman comment matches the count: counting up from SPR_BUTTON_cloudsave at 33
        /// brings this entry to 71.
        /// </summary>
        SPR_challenge_stickman1, // from 71 to 73
        SPR_challenge_stickman2,
        SPR_challenge_stickman3,


        /// <summary>
        /// The twelve sticker thumbnails take 74 to 85, and SPR_main to SPR_TOP take 86 to 89, so
        /// the explicit 90 below follows without a gap.
        /// </summary>
        SPR_miniature_sticker1,
        SPR_miniature_sticker2,
        SPR_miniature_sticker3,
        SPR_miniature_sticker4,
        SPR_miniature_sticker5,
        SPR_miniature_sticker6,
        SPR_miniature_sticker7,
        SPR_miniature_sticker8,
        SPR_miniature_sticker9,
        SPR_miniature_sticker10,
        SPR_miniature_sticker11,
        SPR_miniature_sticker12,

		SPR_main,
		SPR_LEVEL,
		SPR_GOAL,
		SPR_TOP,

		/// <summary>
		/// Score digits 0 to 9 occupy 90 to 99. The countdown on the free gift screen adds a digit
		/// to this entry.
		/// </summary>
		SPR_font_score=90,
        /// <summary>
        /// Pins 100 just after the last score digit. The entries after it count up from 101.
        /// </summary>
        SPR_font_plus = 100,
        SPR_font_percent,
        SPR_font_virgule,

		SPR_BUTTON_scratchme1,
		SPR_perfect,
		SPR_pause,

        SPR_please_collect,
        SPR_your_free_matchiiz,
        SPR_come_back_later,
        SPR_for_more_free_matchiiz,

        SPR_minimum_goal,
        SPR_cost_to_play,
        SPR_score,

        SPR_hint_in_progress,
        SPR_sorry,
        SPR_you_are_short,
        SPR_to_play_this_level,

        SPR_item_title_regular,
        SPR_item_title_blue,
        SPR_item_title_green,
        SPR_item_title_pink,
        SPR_item_title_orange,
        SPR_item_title_hint,
        SPR_item_title_sticker,
        SPR_item_title_sticker_custom,
        SPR_item_title_ventilo,
        
        SPR_maximum_reward,
        SPR_choose_your_bet,
        SPR_you_will_loose_your,
        SPR_bet_if_you_quit_now,
        SPR_ok_to_proceed,

        SPR_achievement_your_first_perfect,
        SPR_achievement_perfect_in_a_raw,
        SPR_achievement_all_sticker_collector,
        SPR_achievement_all_colored_collector,
        SPR_achievement_passed_first_level,
        SPR_achievement_reach_level,
        SPR_achievement_scored,
        SPR_achievement_complete_the_game,
        SPR_achievement,

        SPR_tuto1,
        SPR_tuto2,
        SPR_tuto3,
        SPR_tuto4,
        SPR_tuto5,
        SPR_tuto6,
        SPR_welcome,
        SPR_good_luck,
        SPR_congratulations,
        SPR_congrat1,
        SPR_congrat2,

        SPR_admob1,
        SPR_admob2,
        SPR_challenge_dare,
        SPR_challenge_time_challenge,
        SPR_challenge_turn_challenge,
        SPR_challenge_memory_challenge,
        SPR_challenge_minimum_goal_challenge,
        SPR_challenge_time,
        SPR_challenge_turn,
        SPR_challenge_explain_time,
        SPR_challenge_explain_turn,
        SPR_challenge_explain_memory,
        SPR_challenge_explain_minimum,
        SPR_challenge_now_find,

        SPR_BUTTON_store,
        SPR_BUTTON_more_games,
        SPR_BUTTON_sign_in,
        SPR_BUTTON_sign_out,

        SPR_big_level,
        SPR_BUTTON_yes,
        SPR_BUTTON_no,
        SPR_BUTTON_hint,
        SPR_BUTTON_quit_to_title,
        SPR_BUTTON_trade,
        SPR_BUTTON_collect,
        SPR_inventaire_hint,

		SPR_BUTTON_buy,
		SPR_BUTTON_set,
		SPR_miniature_hint,
        /// <summary>
        /// These two reuse values 0 and 1, the same as SPR_PERCENT and SPR_POINT, so a cast from 0
        /// or 1 gives a value equal to both names.
        /// </summary>
        SPR_SHADOW_ALLUMETTE=0,
        SPR_RAYS=1
    };

}
