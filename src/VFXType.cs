/// <summary>
/// Identifies visual effects by explicit integer values grouped into numbered bands, and the
/// EnumSubmenu attributes pair each band with a menu label. Powders start at 0, liquids at 101,
/// fire and utility effects at 201, SuperHot at 301, and baking toppings, dispensers and products
/// at 401, 451 and 501. Pizza starts at 601 and 701, shelter at 801 and sushi at 901. Every member
/// has an explicit value and no two share one, so reordering lines never changes a value.
/// </summary>
[EnumSubmenu("Powders", 0, 100)]
[EnumSubmenu("Liquids", 101, 200)]
[EnumSubmenu("Rest", 201, 300)]
[EnumSubmenu("Superhot", 301, 400)]
[EnumSubmenu("Baking/Toppings", 401, 450)]
[EnumSubmenu("Baking/Dispensers", 451, 500)]
[EnumSubmenu("Baking/Products", 501, 600)]
[EnumSubmenu("Pizza/Decoration Products", 601, 700)]
[EnumSubmenu("Pizza/Products", 701, 800)]
[EnumSubmenu("Shelter", 801, 900)]
[EnumSubmenu("Sushi", 901, 1000)]
public enum VFXType
{
	/// <summary>
	/// None is -1, below every attribute range, so it sits in no band and leaves 0 for AllSpice.
	/// </summary>
	None = -1,
	#region Powders
	#region Spice
	/// <summary>
	/// Spice values run 0 to 29, leaving 30 to 100 unused in the Powders range, so a new powder
	/// numbered there stays in that band.
	/// </summary>
	AllSpice = 0,
	Basilia = 1,
	BayLeaf = 2,
	BlackPapper = 3,
	CayennePepper = 4,
	DriedMint = 5,
	Garlic = 6,
	Ginger = 7,
	HerbsDeProvence = 8,
	HotPepper = 9,
	LemonPepper = 10,
	Lovage = 11,
	Marjoram = 12,
	Nutmeg = 13,
	Oregano = 14,
	Resemary = 15,
	Salt = 16,
	SmokedPepper = 17,
	Sugar = 18,
	SweetPepper = 19,
	Thyme = 20,
	Tumeric = 21,
	Vanilia = 22,
	WhitePepper = 23,
	Cinnamon = 24,
	SichuanPepper = 25,
	BrownSugar = 26,
	BakingPowder = 27,
	LemonZest = 28,
	GroundCoffee = 29,
	#endregion
	#endregion
	#region Liquids
	/// <summary>
	/// Liquids run 101 to 142, so a new liquid can take 143 up to 200 and stay in its band.
	/// </summary>
	BBQ = 101,
	Broth = 102,
	ChickenBroth = 103,
	ClarifiedButter = 104,
	CoconoutMilk = 105,
	Coffe = 106,
	Concentrate = 107,
	Honey = 108,
	JuiceLemon = 109,
	JuiceLime = 110,
	Ketchup = 111,
	Milk = 112,
	Mustard = 113,
	NorwegianButter = 114,
	OilAvocado = 115,
	Oil = 116,
	OilOlive = 117,
	Rum = 118,
	Soap = 119,
	SourCream = 120,
	Soy = 121,
	VinegarBalsam = 122,
	Vinegar = 123,
	VinegarRice = 124,
	VinegarWhite = 125,
	VinegarWine = 126,
	Water = 127,
	WineRed = 128,
	Universal = 129,
	WineWhite = 130,
	HellesMarzbier = 131,
	DunklesMarzbier = 132,
	BavarianBeerVinegar = 133,
	RiceWine = 134,
	ElderflowerJelly = 135,
	Pesto = 136,
	Salsa = 137,
	EggWhite = 138,
	CustomizableDye = 139,
	MustardDusseldorf = 140,
	MustardDijon = 141,
	Redcurrant = 142,
	#endregion
	#region FireSystem
	/// <summary>
	/// The FireSystem region's values, 201 to 210, fall in the band the attribute labels Rest, not
	/// one named after the region.
	/// </summary>
	FireFloor = 201,
	FireMovable = 202,
	FireExtinguisherStands = 203,
	FireExtinguisher = 204,
	WaterSink = 205,
	HotPlateWarmAir = 206,
	GrillWarmAir = 207,
	PourWater = 208,
	ButterFrying = 209,
	PipettePouring = 210,
	#endregion
	#region SuperHot
	/// <summary>
	/// SuperHot effects occupy 301 to 308 of the 301 to 400 band.
	/// </summary>
	SuperHotSpice = 301,
	SuperHotExplodePieces = 302,
	SuperHotExplosion = 303,
	SuperHotFireExtinguisher = 304,
	SuperHotFireBox = 305,
	SuperHotSprinklers = 306,
	SuperHotFireFloor = 307,
	SuperHotGasStand = 308,
	#endregion
	#region Baking/Toppings
	/// <summary>
	/// Toppings run 401 to 418; their band ends at 450, just below the first dispenser value, 451.
	/// </summary>
	CocoaTopping = 401,
	PowderedSugarTopping = 402,
	CoconutShredsTopping = 403,
	CinnamonTopping = 404,
	ChoppedNutsTopping = 405,
	SprinkleCandiesTopping = 406,
	JellyBeansTopping = 407,
	EdiblePearlsWhiteTopping = 408,
	WalnutTopping = 409,
	HazelnutTopping = 410,
	ChocolateCurlsTopping = 411,
	RaisinsTopping = 412,
	DriedCranberryTopping = 413,
	BlueberryTopping = 414,
	VanillaSugarTopping = 415,
	LemonZestTopping = 416,
	EdiblePearlsPinkTopping = 417,
	EdiblePearlsSilverTopping = 418,
	#endregion
	#region Baking/Dispensers
	/// <summary>
	/// Dispensers run 451 to 489 in a band ending at 500, and the pantry variants continue the same
	/// sequence from 481 instead of forming their own range.
	/// </summary>
	CocoaDispenser = 451,
	PowderedSugarDispenser = 452,
	CoconutShredsDispenser = 453,
	CinnamonDispenser = 454,
	ChoppedNutsDispenser = 455,
	SprinkleCandiesDispenser = 456,
	JellyBeansDispenser = 457,
	EdiblePearlsDispenser = 458,
	WalnutDispenser = 459,
	HazelnutDispenser = 460,
	ChocolateCurlsDispenser = 461,
	RaisinsDispenser = 462,
	DriedCranberryDispenser = 463,
	BlueberryDispenser = 464,
	PoppySeedDispenser = 465,
	BiscuitCrumbsDispenser = 466,
	CakeFlourDispenser = 467,
	ChocolateCurlDispenser = 468,
	CoffeeDispenser = 469,
	CookingOatsDispenser = 470,
	EdiblePearlsPinkDispenser = 471,
	EdiblePearlsSilverDispenser = 472,
	EdiblePearlsWhiteDispenser = 473,
	EnrichedFlourDispenser = 474,
	GranulatedSugarDispenser = 475,
	LemonZestDispenser = 476,
	PastryFlourDispenser = 477,
	UnbleachedFlourDIspenser = 478,
	VanillaSugarDispenser = 479,
	BrownSugarDispenser = 480,
	PowderedSugarPantryDispenser = 481,
	VanillaSugarPantryDispenser = 482,
	CocoaPantryDispenser = 483,
	CoconutShredsPantryDispenser = 484,
	RaisinsPantryDispenser = 485,
	ChoppedNutsPantryDispenser = 486,
	ChocolateCurlsPantryDispenser = 487,
	SprinkleCandiesPantryDispenser = 488,
	BlueberryPantryDispenser = 489,
	#endregion
	#region Baking/Products
	/// <summary>
	/// Baking products run 501 to 524, with the dyes at 515 to 523, all inside the 501 to 600 band.
	/// </summary>
	GoldenSyrup = 501,
	MapleSyrup = 502,
	CornSyrup = 503,
	VanillaExtract = 504,
	Peppermintextract = 505,
	Almondextract = 506,
	RoseExtract = 507,
	OrangeExtract = 508,
	ChocolateCustard = 509,
	LimeCurd = 510,
	VanillaCream = 511,
	CoconutCream = 512,
	StrawberryFilling = 513,
	BlueberryFilling = 514,
	WhiteDye = 515,
	BlackDye = 516,
	RedDye = 517,
	YellowDye = 518,
	GreenDye = 519,
	PurpleDye = 520,
	OrangeDye = 521,
	PinkDye = 522,
	BlueDye = 523,
	UniversalLooseProduct = 524,
	#endregion
	#region Pizza/DecorationProducts
	/// <summary>
	/// Pizza decoration particles take 601 to 640; the attribute label for this band has a space,
	/// unlike the region name.
	/// </summary>
	CheddarShredsDecorationParticles = 601,
	ParmesanShredsDecorationParticles = 602,
	CornSeedsDecorationParticles = 603,
	BlackOliveSlicesDecorationParticles = 604,
	GorgonzolaShredsDecorationParticles = 605,
	GreenOliveSlicesDecorationParticles = 606,
	CherryTomatoSlicesDecorationParticles = 607,
	CapersSmallDecorationParticles = 608,
	GarlicSlicesDecorationParticles = 609,
	WhiteOnionsDecorationParticles = 610,
	AsparagusDecorationParticles = 611,
	LeeksDecorationParticles = 612,
	CaperberriesDecorationParticles = 613,
	RedOnionsDecorationParticles = 614,
	GreenOnionsDecorationParticles = 615,
	ChickpeasDecorationParticles = 616,
	BlackBeansDecorationParticles = 617,
	LettuceDecorationParticles = 618,
	CarmelizedOnionDecorationParticles = 619,
	PulledPorkDecorationParticles = 620,
	RicottakDecorationParticles = 621,
	ProvoloneDecorationParticles = 622,
	GranaPadanoDecorationParticles = 623,
	MozzarellaDecorationParticles = 624,
	FontinaDecorationParticles = 625,
	PecorinoRomanoDecorationParticles = 626,
	MilkChocolateDecorationParticles = 627,
	HazelnutsDecorationParticles = 628,
	DarkChocolateDecorationParticles = 629,
	WhiteChocolateDecorationParticles = 630,
	WalnutsDecorationParticles = 631,
	PineappleDecorationParticles = 632,
	AgedMozzarellaDecorationParticles = 633,
	GarlicPeeledSlicesDecorationParticles = 634,
	ViennaSausageSlicesDecorationParticles = 635,
	SquidSlicesDecorationParticles = 636,
	FetaSlicesDecorationParticles = 637,
	GroundLambDecorationParticles = 638,
	GroundPorkDecorationParticles = 639,
	GroundBeefDecorationParticles = 640,
	#endregion
	#region Pizza/Products
	/// <summary>
	/// Pizza product particles span 701 to 734 in the 701 to 800 band, and Flour00 at 717 sits
	/// mid-sequence without the Particles suffix.
	/// </summary>
	CornCanProductParticles = 701,
	CaperCanProductParticles = 702,
	MolassesParticles = 703,
	RedhotsauceParticles = 704,
	LiquidSmokeParticles = 705,
	SourdoughStarterParticles = 706,
	PeanutButterParticles = 707,
	KetchupParticles = 708,
	TahiniParticles = 709,
	MayonnaiseParticles = 710,
	WorcestershiresauceParticles = 711,
	GroundMustardParticles = 712,
	CajunseasoningsParticles = 713,
	ChickpeasCanProductParticles = 714,
	BlackBeansCanProductParticles = 715,
	PineappleCanProductParticles = 716,
	Flour00 = 717,
	BoiledBroccoliPackProductParticles = 718,
	BoiledPotatoPackProductParticles = 719,
	WalnutsCanProductParticles = 720,
	GarlicPackProductParticles = 721,
	ViennaSausagePackProductParticles = 722,
	ShrimpPackProductParticles = 723,
	SquidPackProductParticles = 724,
	MusselPackProductParticles = 725,
	PulledPorkPackProductParticles = 726,
	GroundLambPackProductParticles = 727,
	GroundPorkPackProductParticles = 728,
	GroundBeefPackProductParticles = 729,
	HazelnutsCanProductParticles = 730,
	FriedEggPackProductParticles = 731,
	MarshmallowsPackProductParticles = 732,
	CherryTomatoPackProductParticles = 733,
	FlourBagProductParticles = 734,
	#endregion
	#region Shelter
	/// <summary>
	/// Shelter values form four runs, 801 to 810, 850 to 851, 870 to 872 and 880 to 891, all inside
	/// the 801 to 900 band.
	/// </summary>
	AgaveSyrup = 801,
	CactusJuice = 802,
	CactusOil = 803,
	PomeloJuice = 804,
	RapeseedOil = 805,
	TomatoPuree = 806,
	GroundCactus = 807,
	GroundCoffe = 808,
	Mint = 809,
	SmokeFlavour = 810,

	/// <summary>
	/// Warm-air effects restart at 850, leaving 811 to 849 unused.
	/// </summary>
	ShelterGrillWarmAir = 850,
	ShelterHeatingPlateWarmAir = 851,

	/// <summary>
	/// Death effects start at 870, and the next run begins at 880.
	/// </summary>
	ArmadilloDeath = 870,
	RatDeath = 871,
	VultureDeath = 872,
	Bait = 880,
	BoosterExplosion = 881,
	RifleSmoke = 882,
	BrokenBait = 883,
	/// <summary>
	/// Each booster at 884 to 887 has a fluid counterpart exactly four higher, at 888 to 891.
	/// </summary>
	BoosterGrower25 = 884,
	BoosterMonsteroY23 = 885,
	BoosterRotatoB17 = 886,
	BoosterSpeedyC60 = 887,
	BoosterGrower25Fluid = 888,
	BoosterMonsteroY23Fluid = 889,
	BoosterRotatoB17Fluid = 890,
	BoosterSpeedyC60Fluid = 891,
	#endregion
	#region Sushi
	/// <summary>
	/// Sushi particles take 901 to 903; 903 is the last member and has no trailing comma, so adding
	/// a member means adding one.
	/// </summary>
	RiceProductParticles = 901,
	WashedRiceProductParticles = 902,
	LooseProductProductParticles = 903
	#endregion
}
