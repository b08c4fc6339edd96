/// <summary>
/// Screens that GUIManager.GoToSection switches between; each SectionStruct links one to its widget.
/// </summary>
public enum SECTION
{
	None,
	SplashScreen,
	Home,
	Arenas,
	Cards,
	Guilds,
	OnlineSearch,
	SelectMission,
	LoadMission,
	MissionStarting,
	MissionAction,
	Pause,
	MissionEnding
}

public enum SUBSECTION
{
	None
}

/// <summary>
/// Popups that GUIManager.ShowPopupMessage shows over the current section.
/// </summary>
public enum POPUP
{
	None,
	Aid,
	CardUpgrade,
	ChangeName,
	ClientProperties,
	Exit,
	FreeGold,
	GiftCode,
	InviteCode,
	LeaderBoard,
	MissionInfo,
	OpenChest,
	OurGames,
	RateUs,
	SaveRestore,
	SelectAvatar,
	Setting,
	Shop,
	ShopEn,
	StartPopup,
	Sure,
	VideoReward
}

public enum STANDARD_MSG
{
	NotEnoughGold,
	NotEnoughMoney
}

/// <summary>
/// Keys of the translated texts: GameDic.tr looks up "%name%" in the active GameLang's DyTexts, so
/// each name must match an entry there.
/// </summary>
public enum Dic
{
	sys_ok,
	sys_continue,
	sys_upgrade,
	no_connection,
	unexpected_error,
	unexpected_error_sys,
	permission_denied,
	account_locked,
	restart_to_take_effect,
	app_upgrade_title,
	app_upgrade_content,
	sure_ex_header,
	sure_ex_content,
	not_enough_gold,
	not_enogh_money,
	price,
	ready,
	max_upgrade,
	slot_is_full,
	already_in_deck,
	another_chest_running,
	commander_av,
	my_level,
	my_rank,
	my_trophy,
	my_trophy_2,
	rank_icon,
	txt_health,
	txt_power,
	txt_damage_rad,
	txt_range,
	txt_rof,
	txt_speed,
	txt_count,
	txt_target,
	txt_path,
	txt_plus,
	air,
	ground,
	ground_and_air,
	single_target,
	txt_Victory,
	txt_Defeat,
	txt_Draw,
	get_prize,
	install_get_prize,
	ad_not_available,
	vid_description,
	vid_chest_desc,
	vid_gold_desc,
	vid_money_desc,
	gift_success,
	gift_incorrect,
	gift_used,
	inv_main_content,
	inv_my_code,
	inv_success,
	inv_incorrect_id,
	inv_used_before,
	restore_incorrect_id
}

public enum EnumLangs
{
	Fa,
	En
}

public enum Game_MODE
{
	MainMenu,
	MissionStarting,
	MissionAction,
	MissionEnding
}

/// <summary>
/// Ordered by how much is logged: OffForRelease (0) logs no extended messages.
/// </summary>
public enum DebugMODE
{
	OffForRelease,
	ExtendedDebug
}

/// <summary>
/// Which server a packet goes to.
/// </summary>
public enum ResponsiveServer
{
	Default,
	GuildServer
}

/// <summary>
/// Names are parsed from CommonDB, so they must match the names written there.
/// </summary>
public enum ADSystem
{
	None,
	Tapsell,
	Tapligh,
	Deema,
	Rayka,
	UnityAds,
	AdMob
}

/// <summary>
/// What a watched video ad pays out.
/// </summary>
public enum ADReason
{
	Chest,
	Gold,
	Money,
	Free1CoinOnStart
}

/// <summary>
/// The name goes to the server as the kind of a guild aid request.
/// </summary>
public enum AidKind
{
	Card
}
