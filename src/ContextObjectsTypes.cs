/// <summary>
/// Object types for context interaction, laid out in numeric blocks that match the number pairs in
/// the attributes above, such as 101 to 200 beside Containers and 901 to 1000 beside Sushi. Each
/// attribute pairs a heading with a low and a high value. A new member keeps this layout only if
/// its value falls inside the block of its group. Since values are written explicitly, inserting a
/// member never shifts the others, which keeps stored or serialized numbers stable.
/// </summary>
[EnumSubmenu("Tools", 1, 100)]
[EnumSubmenu("Containers", 101, 200)]
[EnumSubmenu("Stands", 201, 300)]
[EnumSubmenu("Infinity", 301, 400)]
[EnumSubmenu("Products", 401, 500)]
[EnumSubmenu("Baking", 501, 550)]
[EnumSubmenu("Other", 601, 700)]
[EnumSubmenu("Pizza", 701, 800)]
[EnumSubmenu("Shelter", 801, 900)]
[EnumSubmenu("Sushi", 901, 1000)]
public enum ContextObjectsTypes
{
	/// <summary>
	/// Blank is 0, the enum default, and lies below every attribute block, all of which start at 1
	/// or more.
	/// </summary>
	Blank = 0,
	Spatula = 1,
	Knife = 2,
	Fork = 3,
	Sponge = 4,
	Blender = 5,
	Pipette = 6,
	RollingMat = 7,
	SushiKnife = 8,
	SashimiBoard = 9,
	/// <summary>
	/// OtherTool takes 100, the top of the 1 to 100 block, so values 10 to 99 remain free for more
	/// tools.
	/// </summary>
	OtherTool = 100,
	SteelPan = 101,
	SmallPot = 102,
	BigPot = 103,
	CuttingBoard = 104,
	Mixer = 105,
	Bucket = 106,
	FrayerBasket = 107,
	GrillPan = 108,
	LargeBakeTray = 109,
	SmallBakeTray = 110,
	Pan = 111,
	Plate = 112,
	CheckoutPlate = 113,
	LadleContainer = 114,
	Tankard = 115,
	MixerTall = 116,
	Basket = 117,
	/// <summary>
	/// HotPlate opens the Stands block at 201.
	/// </summary>
	HotPlate = 201,
	Sink = 202,
	Grill = 203,
	ModernSink = 204,
	Trash = 205,
	ShelterSink = 206,
	AutomaticCutterInput = 207,
	Spices = 301,
	Fluids = 302,
	Spawn = 303,
	DyeFluid = 304,
	SpiceMill = 305,
	PlasticCup = 306,
	ProductPart = 401,
	DishDecor = 402,
	Keg = 403,
	Cake = 501,
	CoveringDecorationTool = 502,
	ToppingDecorationTool = 503,
	WhippedCreamDecorationTool = 504,
	ToppingDispenser = 505,
	FillingDecorationTool = 506,
	CakeCoveringDispenser = 507,
	/// <summary>
	/// Declaration order is not numeric order here: DecorationItem at 510 comes before Dough at
	/// 508, so listing members and sorting them by value give different orders.
	/// </summary>
	DecorationItem = 510,
	Dough = 508,
	PastrySyringeTool = 511,
	DoughDispenserTool = 512,
	DoughDispenserAttachment = 513,
	DeepFryerBasket = 514,
	MeasuringCup = 515,
	DecorationSpawner = 516,
	PastrySyringeNozzle = 517,
	RotatingPlate = 518,
	BakingOven = 519,
	DummyBakingForm = 520,
	KneadingMachineContainer = 521,
	CakeThermometer = 522,
	FrostingContainer = 523,
	BakingTray = 524,
	/// <summary>
	/// Skewer starts at 601. No attribute block covers 551 to 600, and no member uses those values.
	/// </summary>
	Skewer = 601,
	CookingNinjaMinigameTrigger = 602,
	Bemar = 701,
	CutterContainer = 702,
	DoughRollingTool = 703,
	Pizza = 704,
	PizzaSauceMachine = 705,
	PizzaDoughMachine = 706,
	ParticleProduct = 707,
	/// <summary>
	/// PizzaPeel jumps to 711, so 708 to 710 are unused.
	/// </summary>
	PizzaPeel = 711,
	PizzaSpawnPoint = 712,
	PizzaPlate = 713,
	PizzaDoughBag = 714,
	FluidOnlyContainer = 715,
	PizzaJug = 716,
	PlantPot = 801,
	Booster = 802,
	ShelterObjectsLauncher = 803,
	CannedProduct = 804,
	Rifle = 805,
	DisksCustomSpawner = 806,
	MonsterPlant = 807,
	Nigiri = 901,
	Maki = 902,
	Sashimi = 903,
	/// <summary>
	/// WasabiGrater is 905, which leaves 904 unused after Sashimi at 903.
	/// </summary>
	WasabiGrater = 905,
	WasabiGrateable = 906,
	TempuraContainer = 907,
	TamagoyakiPan = 908,
	SushiAdditionsBowl = 909,
	SushiFluids = 910,
	SushiRiceCooker = 911,
	SushiRiceContainer = 912,
	SushiRiceColander = 913,
	SushiOke = 914,
	SushiProductsContainer = 915,
	NigiriCreationStand = 916,
	SushiPaperTowel = 917,
	SushiOilDrainTray = 918,
	SushiRiceBlob = 919,
	SushiMixingSpoon = 920,
	SushiRiceSpreadingTool = 921,
	SushiWasabiBlob = 922
}
