// Token: 0x0200008F RID: 143
public enum CustomCursor
{
	// Token: 0x0400042E RID: 1070
	None,
	// Token: 0x0400042F RID: 1071
	TooHot,
	// Token: 0x04000430 RID: 1072
	PickUp,
	// Token: 0x04000431 RID: 1073
	Buy = 10,
	// Token: 0x04000432 RID: 1074
	CantAfford,
	// Token: 0x04000433 RID: 1075
	JustBought,
	// Token: 0x04000434 RID: 1076
	Fluid = 20,
	// Token: 0x04000435 RID: 1077
	Spice,
	// Token: 0x04000436 RID: 1078
	Fork,
	// Token: 0x04000437 RID: 1079
	Blender,
	// Token: 0x04000438 RID: 1080
	Knife,
	// Token: 0x04000439 RID: 1081
	Putting,
	// Token: 0x0400043A RID: 1082
	Cleaning,
	// Token: 0x0400043B RID: 1083
	Checkout,
	// Token: 0x0400043C RID: 1084
	Spatula,
	// Token: 0x0400043D RID: 1085
	Sink,
	// Token: 0x0400043E RID: 1086
	DoorOpen,
	// Token: 0x0400043F RID: 1087
	DoorClose,
	// Token: 0x04000440 RID: 1088
	SwitchTwist,
	// Token: 0x04000441 RID: 1089
	SwitchSwitch,
	// Token: 0x04000442 RID: 1090
	SwitchButton,
	// Token: 0x04000443 RID: 1091
	MoveSink,
	// Token: 0x04000444 RID: 1092
	Laptop,
	// Token: 0x04000445 RID: 1093
	Mop,
	// Token: 0x04000446 RID: 1094
	PuttingDown = 50,
	// Token: 0x04000447 RID: 1095
	PuttingProductDown,
	// Token: 0x04000448 RID: 1096
	PuttingFluidDown,
	// Token: 0x04000449 RID: 1097
	PuttingSpiceDown,
	// Token: 0x0400044A RID: 1098
	ContainerInserting,
	// Token: 0x0400044B RID: 1099
	PuttingContainerDown,
	// Token: 0x0400044C RID: 1100
	ContainerToContainer,
	// Token: 0x0400044D RID: 1101
	BlockPuttingDown,
	// Token: 0x0400044E RID: 1102
	ShelterMap = 60,
	// Token: 0x0400044F RID: 1103
	ShelterMapCant,
	// Token: 0x04000450 RID: 1104
	ShelterShop,
	// Token: 0x04000451 RID: 1105
	ShelterShopCant,
	// Token: 0x04000452 RID: 1106
	ShelterPipetPour,
	// Token: 0x04000453 RID: 1107
	ShelterPipetPourCant,
	// Token: 0x04000454 RID: 1108
	ShelterPipetFill,
	// Token: 0x04000455 RID: 1109
	ShelterPipetFillCant,
	// Token: 0x04000456 RID: 1110
	CanFix = 100,
	// Token: 0x04000457 RID: 1111
	CantAffordFix,
	// Token: 0x04000458 RID: 1112
	IsFixed,
	// Token: 0x04000459 RID: 1113
	OverFixLimit,
	// Token: 0x0400045A RID: 1114
	Dumping = 110,
	// Token: 0x0400045B RID: 1115
	Throwing,
	// Token: 0x0400045C RID: 1116
	CantSpatula = 120,
	// Token: 0x0400045D RID: 1117
	CantKnife,
	// Token: 0x0400045E RID: 1118
	Fork_Forbiden,
	// Token: 0x0400045F RID: 1119
	BlockPicking,
	// Token: 0x04000460 RID: 1120
	MeasuringCupsFill,
	// Token: 0x04000461 RID: 1121
	MeasuringCupsDrop,
	// Token: 0x04000462 RID: 1122
	MeasuringCupsCant,
	// Token: 0x04000463 RID: 1123
	DoughDispenserUse,
	// Token: 0x04000464 RID: 1124
	DoughDispenserCantUse,
	// Token: 0x04000465 RID: 1125
	DoughDispenserAttachmentChange,
	// Token: 0x04000466 RID: 1126
	PastryPistolApply,
	// Token: 0x04000467 RID: 1127
	CantPastryPistolApply,
	// Token: 0x04000468 RID: 1128
	PastryPistolTake,
	// Token: 0x04000469 RID: 1129
	CantPastryPistolTake,
	// Token: 0x0400046A RID: 1130
	PastrySyringeApply,
	// Token: 0x0400046B RID: 1131
	CantPastrySyringeApply,
	// Token: 0x0400046C RID: 1132
	PastrySyringeChangeAttachments,
	// Token: 0x0400046D RID: 1133
	CantPastrySyringeChangeAttachments,
	// Token: 0x0400046E RID: 1134
	Skewer,
	// Token: 0x0400046F RID: 1135
	CakeStackAction,
	// Token: 0x04000470 RID: 1136
	CakeStackActionNotAvailable,
	// Token: 0x04000471 RID: 1137
	ToppingToolFill,
	// Token: 0x04000472 RID: 1138
	ToppingToolCantFill,
	// Token: 0x04000473 RID: 1139
	ToppingToolCakeUse,
	// Token: 0x04000474 RID: 1140
	ToppingToolCakeCantUse,
	// Token: 0x04000475 RID: 1141
	YolkSplitterUse,
	// Token: 0x04000476 RID: 1142
	YolkSplitterCantUse,
	// Token: 0x04000477 RID: 1143
	CakeCoveringToolApply,
	// Token: 0x04000478 RID: 1144
	CakeCoveringToolCantApply,
	// Token: 0x04000479 RID: 1145
	CakeCoveringToolTake,
	// Token: 0x0400047A RID: 1146
	CakeCoveringToolCantTake,
	// Token: 0x0400047B RID: 1147
	CakeCoveringToolFill,
	// Token: 0x0400047C RID: 1148
	CakeCoveringToolCantFill,
	// Token: 0x0400047D RID: 1149
	DecorationItemPlace,
	// Token: 0x0400047E RID: 1150
	DecorationItemCantPlace,
	// Token: 0x0400047F RID: 1151
	ParcelReceive,
	// Token: 0x04000480 RID: 1152
	ParcelCantReceive,
	// Token: 0x04000481 RID: 1153
	KneadingMachineHookSet,
	// Token: 0x04000482 RID: 1154
	KneadingMachineHookCantSet,
	// Token: 0x04000483 RID: 1155
	KneadingMachinePaddleSet,
	// Token: 0x04000484 RID: 1156
	KneadingMachinePaddleCantSet,
	// Token: 0x04000485 RID: 1157
	KneadingMachineWhiskSet,
	// Token: 0x04000486 RID: 1158
	KneadingMachineWhiskCantSet,
	// Token: 0x04000487 RID: 1159
	SkipDay,
	// Token: 0x04000488 RID: 1160
	CantSkipDay,
	// Token: 0x04000489 RID: 1161
	ShockwaveStart,
	// Token: 0x0400048A RID: 1162
	ShockwaveCharge,
	// Token: 0x0400048B RID: 1163
	ShockwaveHold,
	// Token: 0x0400048C RID: 1164
	ShockwaveIdle,
	// Token: 0x0400048D RID: 1165
	GravityGunStart,
	// Token: 0x0400048E RID: 1166
	GravityGunIdle,
	// Token: 0x0400048F RID: 1167
	GravityGunOnTarget,
	// Token: 0x04000490 RID: 1168
	FirecrackerStart,
	// Token: 0x04000491 RID: 1169
	FirecrackerIdle,
	// Token: 0x04000492 RID: 1170
	FirecrackerClick,
	// Token: 0x04000493 RID: 1171
	ScaleGunStart,
	// Token: 0x04000494 RID: 1172
	ScaleGunIdle,
	// Token: 0x04000495 RID: 1173
	ScaleGunScaleUp,
	// Token: 0x04000496 RID: 1174
	ScaleGunScaleDown,
	// Token: 0x04000497 RID: 1175
	RandomizerStart,
	// Token: 0x04000498 RID: 1176
	RandomizerIdle,
	// Token: 0x04000499 RID: 1177
	RandomizerOnTarget,
	// Token: 0x0400049A RID: 1178
	CopyGunStartToEmpty,
	// Token: 0x0400049B RID: 1179
	CopyGunStartToFull,
	// Token: 0x0400049C RID: 1180
	CopyGunIdleEmpty,
	// Token: 0x0400049D RID: 1181
	CopyGunIdleFull,
	// Token: 0x0400049E RID: 1182
	CopyGunOnTargetEmpty,
	// Token: 0x0400049F RID: 1183
	CopyGunOnTargetFull,
	// Token: 0x040004A0 RID: 1184
	CopyGunFillToEmpty,
	// Token: 0x040004A1 RID: 1185
	CopyGunFillToFull,
	// Token: 0x040004A2 RID: 1186
	CopyGunNoAmmoClick,
	// Token: 0x040004A3 RID: 1187
	ScaleGunReset,
	// Token: 0x040004A4 RID: 1188
	PizzaBellOrderingEnabled,
	// Token: 0x040004A5 RID: 1189
	PizzaBellOrderingDisabled,
	// Token: 0x040004A6 RID: 1190
	PizzaOvenCombustorAddFuelEnabled,
	// Token: 0x040004A7 RID: 1191
	PizzaOvenCombustorAddFuelDisabled,
	// Token: 0x040004A8 RID: 1192
	PizzaBemarTakeSauceToDecorate,
	// Token: 0x040004A9 RID: 1193
	PizzaBemarTakeIngredientToDecorate,
	// Token: 0x040004AA RID: 1194
	PizzaBemarCantTakeSauceToDecorate,
	// Token: 0x040004AB RID: 1195
	PizzaBemarCantTakeIngredientToDecorate,
	// Token: 0x040004AC RID: 1196
	PizzaBemarCantTakeAnyToDecorate,
	// Token: 0x040004AD RID: 1197
	PizzaHerbsTakeToDecorate,
	// Token: 0x040004AE RID: 1198
	PizzaHerbsCantTakeToDecorate,
	// Token: 0x040004AF RID: 1199
	PizzaCheckout,
	// Token: 0x040004B0 RID: 1200
	PizzaCheckoutNein,
	// Token: 0x040004B1 RID: 1201
	PizzaDecorationEnter,
	// Token: 0x040004B2 RID: 1202
	PizzaDecorationNoEnter,
	// Token: 0x040004B3 RID: 1203
	PizzaPeelPickup,
	// Token: 0x040004B4 RID: 1204
	PizzaPeelNoPickup,
	// Token: 0x040004B5 RID: 1205
	PizzaAddProduct,
	// Token: 0x040004B6 RID: 1206
	PizzaCantAddProduct,
	// Token: 0x040004B7 RID: 1207
	PizzaCantAddProductDifferent,
	// Token: 0x040004B8 RID: 1208
	PizzaCantAddProductMass,
	// Token: 0x040004B9 RID: 1209
	PizzaCantPushButtonNoBemar,
	// Token: 0x040004BA RID: 1210
	PizzaCantPushButtonBemarNotEmpty,
	// Token: 0x040004BB RID: 1211
	PizzaCantPushButtonUnwantedMovable,
	// Token: 0x040004BC RID: 1212
	PizzaDoughMachineBlocking,
	// Token: 0x040004BD RID: 1213
	PizzaDoughMachineBlockingDisabled,
	// Token: 0x040004BE RID: 1214
	PizzaMachineWorking,
	// Token: 0x040004BF RID: 1215
	PizzaBemarToDrawer,
	// Token: 0x040004C0 RID: 1216
	PizzaBemarToMachine,
	// Token: 0x040004C1 RID: 1217
	PizzaCantAddProductToBemar,
	// Token: 0x040004C2 RID: 1218
	PizzaAddProductToBemar,
	// Token: 0x040004C3 RID: 1219
	PizzaBemarsFrameMove,
	// Token: 0x040004C4 RID: 1220
	PizzaBemarsFrameCantMove,
	// Token: 0x040004C5 RID: 1221
	PizzaCantAddDoughBag,
	// Token: 0x040004C6 RID: 1222
	PizzaAddDoughBag,
	// Token: 0x040004C7 RID: 1223
	PizzaClockEndDay,
	// Token: 0x040004C8 RID: 1224
	PizzaClockCantEndDay,
	// Token: 0x040004C9 RID: 1225
	PizzaOvenValveSwitch,
	// Token: 0x040004CA RID: 1226
	PizzaOvenValveCantSwitch,
	// Token: 0x040004CB RID: 1227
	PizzaCanRollDough,
	// Token: 0x040004CC RID: 1228
	PizzaCantRollDough,
	// Token: 0x040004CD RID: 1229
	ShelterTakeAmmo,
	// Token: 0x040004CE RID: 1230
	ShelterTakeAmmoCant,
	// Token: 0x040004CF RID: 1231
	ShelterClock,
	// Token: 0x040004D0 RID: 1232
	ShelterClockCant,
	// Token: 0x040004D1 RID: 1233
	ShelterFarmPlant,
	// Token: 0x040004D2 RID: 1234
	ShelterFarmPlantCant,
	// Token: 0x040004D3 RID: 1235
	ShelterFarmHarvest,
	// Token: 0x040004D4 RID: 1236
	ShelterFarmHarvestCant,
	// Token: 0x040004D5 RID: 1237
	ShelterFarmCoverSeed,
	// Token: 0x040004D6 RID: 1238
	ShelterFarmCoverSeedCant,
	// Token: 0x040004D7 RID: 1239
	ShelterFarmTakeSeed,
	// Token: 0x040004D8 RID: 1240
	ShelterFarmTakeSeedCant,
	// Token: 0x040004D9 RID: 1241
	ShelterFarmWaterPlant,
	// Token: 0x040004DA RID: 1242
	ShelterFarmWaterPlantCant,
	// Token: 0x040004DB RID: 1243
	SkewerCant = 248,
	// Token: 0x040004DC RID: 1244
	ShelterSkewerRoll,
	// Token: 0x040004DD RID: 1245
	ShelterSkewerRollCant,
	// Token: 0x040004DE RID: 1246
	ShelterLadderDown,
	// Token: 0x040004DF RID: 1247
	ShelterLadderDownCant,
	// Token: 0x040004E0 RID: 1248
	ShelterLadderUp,
	// Token: 0x040004E1 RID: 1249
	ShelterLadderUpCant,
	// Token: 0x040004E2 RID: 1250
	SushiMachineWorking = 600,
	// Token: 0x040004E3 RID: 1251
	SushiBemarToMachine,
	// Token: 0x040004E4 RID: 1252
	SushiCantPushButtonNoBemar,
	// Token: 0x040004E5 RID: 1253
	SushiCantPushButtonBemarNotEmpty,
	// Token: 0x040004E6 RID: 1254
	SushiPourRice,
	// Token: 0x040004E7 RID: 1255
	SushiCantPourRice,
	// Token: 0x040004E8 RID: 1256
	SushiAddProduct,
	// Token: 0x040004E9 RID: 1257
	SushiCantAddProduct,
	// Token: 0x040004EA RID: 1258
	SushiCantAddProductDifferent,
	// Token: 0x040004EB RID: 1259
	SushiCantAddBemarToMachine,
	// Token: 0x040004EC RID: 1260
	SushiMakiStationInteract,
	// Token: 0x040004ED RID: 1261
	SushiMakiStationCantInteract,
	// Token: 0x040004EE RID: 1262
	SushiTakeOutRice,
	// Token: 0x040004EF RID: 1263
	SushiCantTakeOutRice,
	// Token: 0x040004F0 RID: 1264
	SushiGrateWasabi,
	// Token: 0x040004F1 RID: 1265
	SushiCantGrateWasabi,
	// Token: 0x040004F2 RID: 1266
	SushiOkeMix,
	// Token: 0x040004F3 RID: 1267
	SushiOkeCantMix,
	// Token: 0x040004F4 RID: 1268
	SushiSkipPhase,
	// Token: 0x040004F5 RID: 1269
	SushiCantSkipPhase,
	// Token: 0x040004F6 RID: 1270
	SushiFlipTamagoyaki,
	// Token: 0x040004F7 RID: 1271
	SushiCantFlipTamagoyaki,
	// Token: 0x040004F8 RID: 1272
	SushiNigiriStationPutRice,
	// Token: 0x040004F9 RID: 1273
	SushiNigiriStationCantPutRice,
	// Token: 0x040004FA RID: 1274
	SushiNigiriStationInteract,
	// Token: 0x040004FB RID: 1275
	SushiNigiriStationCantInteract,
	// Token: 0x040004FC RID: 1276
	SushiPutNori,
	// Token: 0x040004FD RID: 1277
	SushiCantPutNori,
	// Token: 0x040004FE RID: 1278
	SushiTempuraInteract,
	// Token: 0x040004FF RID: 1279
	SushiTempuraCantInteract,
	// Token: 0x04000500 RID: 1280
	SushiTempuraMix,
	// Token: 0x04000501 RID: 1281
	SushiRinseRice,
	// Token: 0x04000502 RID: 1282
	SushiCustomerInteract,
	// Token: 0x04000503 RID: 1283
	SushiCheckoutFlagActive,
	// Token: 0x04000504 RID: 1284
	SushiCheckoutFlagInactive,
	BakingClockCantSkip,
	BakingClockSkip,
	CakeCoveringToolBorrow,
	CakeCoveringToolCantBorrow,
	CheckoutNein,
	DoorParcelCantPickUp,
	DoorParcelPickUp,
	FillingToolCakeCantUse,
	FillingToolCakeUse,
	FillingToolCantFill,
	FillingToolFill,
	KneadingMachineBeaterCantPut,
	KneadingMachineBeaterPut,
	KneadingMachineHookCantPut,
	KneadingMachineHookPut,
	KneadingMachineWhiskCantPut,
	KneadingMachineWhiskPut,
	PizzaBellCantOrder,
	PizzaBellOrder,
	PizzaCantEnterDecoration,
	PizzaClock,
	PizzaClockCant,
	PizzaDecorationCantPickUp,
	PizzaDecorationPickUp,
	PizzaEnterDecoration,
	PizzaOvenAddFuel,
	PizzaOvenCantAddFuel,
	PizzaPeelInteract,
	PizzaPeelInterractNein,
	PizzaPlateEmpty,
	PizzaPlateFull,
	PizzaSauceMachineAdd,
	PizzaSauceMachineCantAdd,
	PizzaSauceMachineCantAddContainer,
	SyringeToolAttachmentCantChange,
	SyringeToolAttachmentChange,
	SyringeToolCakeCantUse,
	SyringeToolCakeUse
}
