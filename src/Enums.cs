// Numbers index Party's 51-entry tables and colours, town icons (12 + party), ChooseFlag's flags (22 + i) and saves: keep them.
public enum eParty
{
	salamander = -1,
	player = 0,
	british,
	spain,
	french,
	denmark,
	netherland,
	portugal,
	usa,
	haiti,
	venezuela,
	colombia,
	mexico,
	panama,
	dominican,
	freelancer = 14,
	whaler,
	whiteFlag,
	smugglers,
	wic,
	none,
	pirate1 = 22,
	pirate2,
	pirate3,
	pirate4,
	pirate5,
	pirate6,
	pirate7,
	pirate,
	pirate8 = 30,
	pirate9,
	pirate10,
	pirate11,
	pirate12,
	pirate13,
	pirate14,
	pirate15,
	pirate16,
	pirate_end,
	lastPirate,
	netPlayer1,
	netPlayer2,
	netPlayer3,
	netPlayer4,
	netPlayer5,
	netPlayer6,
	netPlayer7,
	netPlayer8,
	netPlayer9,
	netPlayer10,
	num = 51
}

public enum eRadarColor
{
	white,
	red,
	green,
	blue,
	yellow
}

// Indexes BData's tables and is saved as Manifest.typeID: keep this order.
public enum eBuilding
{
	Warehouse,
	Shipyard,
	Lumbermill,
	Farm,
	Sailmaker,
	Rummaker,
	Tavern,
	Shop,
	Church,
	Brothel,
	Casino,
	Forge,
	Fort,
	Lighthouse,
	MerchantGuild,
	ConstructionOffice,
	num
}

// The 14 hold cargoes are 0..13 (loops run to 14; the smuggler clears chainball..13); num means none; tGold only tags gold production.
public enum eCargo
{
	wood,
	sailCloth,
	cannon,
	ball,
	chainball,
	rum,
	cotton,
	sugar,
	tobacco,
	coffee,
	cocoa,
	spices,
	silk,
	oil,
	num,
	tGold
}

public enum eManifest
{
	ship,
	building
}

// Window_ShipTypes lists classes sloop (0) to 27; cargo, the floating-cargo type, stays after them.
public enum eShipType
{
	sloop,
	cutter,
	lugger,
	schooner,
	ketch,
	pinnace,
	tartane,
	brigantine,
	brig,
	snow,
	xebec,
	barque,
	flute,
	cliper,
	whaler,
	caravel,
	carrack,
	bombKetch,
	corvette,
	polacca,
	galleon,
	merchantman,
	eastIndiaman,
	frigate,
	heavyFrigate,
	shipOfTheLine,
	manOfWar,
	steamer,
	cargo
}

public enum eShipPurpose
{
	civil,
	military
}

public enum eShipMode
{
	guns,
	cargo
}

public enum eSailState
{
	none,
	half,
	full
}

public enum hpType
{
	hull,
	sail
}

public enum eLoc
{
	town,
	@base,
	mission,
	treasureIsland,
	multiplayer
}

// Location sets (eLocSize)(1 + area % 2) for med or big and builds "tTownSize" + (int)size: keep this order.
public enum eLocSize
{
	small,
	med,
	big,
	@capital,
	random
}

// Saved as an int in Mission.GetSaveString: keep this order.
public enum eMission
{
	cargo,
	intercept,
	slaveShip,
	fight,
	meetPatrol,
	meetPirates,
	killPirates,
	convoy,
	taxShip,
	helpMerchant,
	fightForBase,
	siege,
	attackTown,
	protectTown,
	smuggler,
	captureShip,
	sideQuest,
	multiplayer
}

public enum eJob
{
	escort,
	smuggle,
	sideQuest
}

public enum eIndependentMissionType
{
	safeTrade,
	riskyTrade,
	piracy
}

public enum eAI
{
	stay,
	follow,
	escape,
	sailAway,
	cargo,
	attack,
	attackWeaker,
	SpaceSharkChase
}

// Each value equals the Player.task number it stands for (HideWhenTasks, Location.minTask, quests' RequiredTask).
public enum eTask
{
	task0, task1, task2, task3, task4, task5, task6, task7, task8, task9,
	task10, task11, task12, task13, task14, task15, task16, task17, task18, task19,
	task20, task21, task22, task23, task24, task25, task26, task27, task28, task29,
	task30, task31, task32, task33, task34, task35, task36, task37, task38, task39,
	task40, task41, task42, task43, task44, task45, task46, task47, task48, task49,
	task50
}

// Each value is a Player.upgrade id, and "tSkill" + (int)id is its name.
public enum eSkill
{
	skill0, skill1, skill2, skill3, skill4, skill5, skill6, skill7, skill8, skill9,
	skill10, skill11, skill12, skill13, skill14, skill15, skill16, skill17, skill18, skill19,
	skill20, skill21, skill22, skill23, skill24, skill25, skill26, skill27
}

// Each value is a ship upgrade id (Manifest.upgrade), and "tUpgrade" + (int)id is its name.
public enum eUpgrade
{
	upgrade0, upgrade1, upgrade2, upgrade3, upgrade4, upgrade5, upgrade6, upgrade7, upgrade8, upgrade9,
	upgrade10, upgrade11, upgrade12, upgrade13, upgrade14, upgrade15, upgrade16, upgrade17, upgrade18, upgrade19,
	upgrade20, upgrade21, upgrade22, upgrade23, upgrade24, upgrade25, upgrade26, upgrade27
}

// Ship upgrade ids: the two that arm a ship's bow and stern.
public enum UpgradeType
{
	Ship_CameraObscuraShip = 26,
	Ship_CrowsNestShip = 27
}

// Indexes Special's 15 saved slots (see its accessors); num means none: keep this order.
public enum eSpecial
{
	repairKits,
	premiumTowns,
	premiumHouses,
	removedAds,
	gameRulesVersion,
	baseUnderSiege,
	treasureMap,
	flag,
	baseFort,
	premiumCustomization,
	premiumGiftGiver,
	premiumClanLeader,
	sailSymbolsFree,
	sailSymbolsPremium1,
	sailSymbolsPremium2,
	num
}

public enum eCheck
{
	Sound,
	Fx,
	Blood,
	SeagullSound,
	Script,
	_ColorCorrect,
	_ColorAffectFog,
	_ColorCustomSetup,
	_ColorCustomSetupShared,
	flagColor,
	mid_damage,
	sailAtNight,
	calm_sea_leadership_controls,
	mission_arrow,
	menu,
	shopFX,
	netAllShips,
	circleAroundBoardingShip,
	ent_automatic_turn,
	show_ui
}

public enum eSlider
{
	SoundVolume,
	Fx,
	SeagullVolume,
	Quality,
	ScriptQuality,
	ScriptQuality2,
	_ColorResolution,
	mapTerrain,
	ent_nextMission_lockRange
}

public enum eColorSetupMaterial
{
	_none_,
	day,
	night,
	storm
}

public enum eSoundDef
{
	BUTTON_CLICK
}

public enum eSoundFX
{
	check_out,
	item_found,
	mission_failed,
	mission_succeed,
	mission_updated,
	barrels_warning,
	land_ho,
	wreckage_horizon,
	survivor_horizon,
	ship_horizon,
	enemy_horizon,
	treasure_island_found
}

public enum SoundType
{
	ButtonClicked
}

public enum eQuestMissionType
{
	none,
	dialogOnly,
	sailToTown,
	transportCargoToTown,
	attackTown,
	escortShip,
	sinkShip,
	captureShip,
	rescueShip,
	findTreasure,
	dialogCustomChoices
}

public enum ShowWindowQuestType
{
	none,
	takeQuestion,
	takeDialogOnly,
	takeRefused,
	activeQuestBriefing,
	otherTownRecall
}

public enum RepaintColorType
{
	Hull,
	ExtraCabin,
	Rig,
	SailSymbol
}

// Sent as an int in the session params and kept in PlayerPrefs (0 = none falls back to the default): keep this order.
public enum eMultiGameType
{
	eMultiGameTypeNone,
	eMultiGameTypePvP,
	eMultiGameTypePvE,
	eMultiGameTypeRacing
}

public enum eBackFromMulti
{
	BackFromSessionMenu,
	eBackFromMulti_Victory,
	eBackFromMulti_Defeat,
	eBackFromMulti_Draw
}

public enum MultiplayerTeam
{
	TeamA,
	TeamB
}

public enum UIState
{
	startScreen,
	playerScoreScreen,
	leaderboardsScreen,
	tournamentsScreen,
	settingsScreen,
	gameRulesScreen,
	globalChat,
	premiumShop,
	startGameScreen,
	waitForQuickStartScreen,
	manualLaunchSessionScreen,
	manualSessionsListScreen,
	joiningToSession,
	waitingForSessionsListInfo,
	failedInfo,
	failedInfoRegisterServer,
	failedInfoInvalidMasterServerVersion,
	infoLanFoundFilteredSession,
	infoChangePlayerName,
	clanSetupScreen,
	clanMainScreen,
	clanMembersScreen,
	clanRulesScreen,
	clanInviteScreen
}

public enum SessionState
{
	nothing,
	restarting,
	waitingForSessionsListFromMaster,
	searchingLanSession,
	joiningToSession,
	joinedSession,
	creatingSession,
	createdSession
}

public enum MultiMessageBoxButtons
{
	OK,
	OK_Cancel,
	Yes_No,
	Close
}

public enum WWWReplyResult
{
	OK,
	SendInviteToClan_PlayerNotFound,
	SendInviteToClan_PlayerAlreadyInThisClan,
	SendInviteToClan_PlayerAlreadyInOtherClan,
	SendInviteToClan_ReachedMaximumNumberOfMembers,
	InviteToClanReply_ReachedMaximumNumberOfMembers,
	InviteToClanReply_ClanNotFound,
	Error,
	SetClan_TagAlreadyUsed,
	SetClan_NameAlreadyUsed
}

public enum MultiplayerWWWErrorCode
{
	ConnectionFailed,
	ServerError,
	InvalidReply
}

public enum ChallangeType
{
	none
}

public enum KbdShortcut
{
	SteerLeft,
	SteerRight,
	SetGameSpeed,
	Pause,
	KeyboardHelp
}

public enum CompareSaveResult
{
	Same,
	Cloud,
	Local,
	ErrorDifferentUserId
}

public enum IAPItemType
{
	InAppPurchase,
	FreeWatchRewardVideoAd,
	GoldPrice
}
