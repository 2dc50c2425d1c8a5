/*
 * Holds the localization keys the sushi code uses for its text, as string constants grouped by
 * where they appear: order actions, maki and nigiri stand hints, tempura hints, video controls,
 * welcome and completion messages, and customer and level-up popups. Because they are const, each
 * value is compiled into the code that uses it.
 */
namespace Sushi {
	
	public static class SushiLocIds {
		
		/// <summary>
		/// Order actions on the phone: accept, reroll, show details or recipe, and switch between
		/// custom and standard orders.
		/// </summary>
		public const string ACCEPT_ORDER = "DLC_CC_order_accept";
		public const string REROLL_ORDER = "DLC_Sushi_Orders_Input_Reroll";
		public const string SHOW_ORDER_INFO = "DLC_CC_show_details";
		public const string SHOW_CUSTOM_ORDERS = "DLC_Sushi_Orders_Custom";
		public const string SHOW_STANDARD_ORDERS = "DLC_Sushi_Orders_Standard";
		public const string SHOW_ORDER_RECIPE = "DLC_Sushi_Gacha_Input_ShowDetails";
		public const string CUSTOM_SET = "DLC_Sushi_customSet";
		
		/// <summary>
		/// Hints for each maki step, from missing rice up to rolling.
		/// </summary>
		public const string MAKI_STAND_HINT_MISSING_RICE = "DLC_Sushi_MakiStand_Hint_MissingRice";
		public const string MAKI_STAND_HINT_ADD_RICE = "DLC_Sushi_MakiStand_Hint_AddRice";
		public const string MAKI_STAND_HINT_SPREAD_RICE = "DLC_Sushi_MakiStand_Hint_SpreadRice";
		public const string MAKI_STAND_HINT_MISSING_INGREDIENTS = "DLC_Sushi_MakiStand_Hint_MissingIngredients";
		public const string MAKI_STAND_HINT_ADD_INGREDIENTS = "DLC_Sushi_MakiStand_Hint_AddIngredients";
		public const string MAKI_STAND_HINT_ROLL_MAKI = "DLC_Sushi_MakiStand_Hint_RollMaki";
		
		/// <summary>
		/// Three nigiri hints reuse the maki stand keys, so editing those texts changes both
		/// stands; only shaping has its own key.
		/// </summary>
		public const string NIGIRI_STAND_HINT_MISSING_RICE = "DLC_Sushi_MakiStand_Hint_MissingRice";
		public const string NIGIRI_STAND_HINT_MISSING_INGREDIENTS = "DLC_Sushi_MakiStand_Hint_MissingIngredients";
		public const string NIGIRI_STAND_HINT_ADD_INGREDIENTS = "DLC_Sushi_MakiStand_Hint_AddIngredients";
		public const string NIGIRI_STAND_HINT_SHAPE_NIGIRI = "DLC_Sushi_NigiriStand_Hint_ShapeNigiri";
		
		public const string ORDER_TIME_EXPIRED = "DLC_Sushi_Orders_Expired";
		public const string CHANGE_SELECTED_NIGIRI_LOC_ID = "change_nigiri";
		
		public const string MIX_TEMPURA_HINT = "DLC_Sushi_mixTempura";
		public const string DIP_TEMPURA_HINT = "DLC_Sushi_dipInTempura";
		public const string ROLL_IN_FLOUR_HINT = "DLC_Sushi_rollInFlour";

		public const string INTERACT_HINT = "tut_interact";
		
		/// <summary>
		/// Labels for the tutorial video controls.
		/// </summary>
		public const string VIDEO_MUTE = "settings_mute";
		public const string VIDEO_PAUSE = "pause_header";
		public const string VIDEO_RESUME = "cookingninja_resume_button";
		
		public const string WELCOME_MESSAGE = "DLC_Sushi_WelcomeScreen";
		public const string ALL_BELTS_UNLOCKED_MESSAGE = "DLC_Sushi_AllRecipesDiscovered";
		public const string ALL_RECIPES_UNLOCKED_MESSAGE = "DLC_Sushi_AllTrophiesGained";

		public const string CUSTOMER_BUBBLE_SET_EXTRAS = "DLC_Sushi_CustomerBubble_SetExtras";
		public const string LEVEL_UP_POPUP_NEW_STATUETTE = "DLC_Sushi_LevelUpPopup_NewStatuette";
	}
}
