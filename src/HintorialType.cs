// Token: 0x02000A2E RID: 2606
public enum HintorialType
{
	// Token: 0x04002FC3 RID: 12227
	Start,
	// Token: 0x04002FC4 RID: 12228
	FirstPick,
	// Token: 0x04002FC5 RID: 12229
	FirstPickTool,
	// Token: 0x04002FC6 RID: 12230
	FirstPickProduct,
	// Token: 0x04002FC7 RID: 12231
	FirstExp,
	// Token: 0x04002FC8 RID: 12232
	FirstFame,
	// Token: 0x04002FC9 RID: 12233
	FirstCash,
	// Token: 0x04002FCA RID: 12234
	RecipeStart,
	// Token: 0x04002FCB RID: 12235
	RecipePick,
	// Token: 0x04002FCC RID: 12236
	RecipeShow,
	// Token: 0x04002FCD RID: 12237
	Storage,
	// Token: 0x04002FCE RID: 12238
	Fridge,
	// Token: 0x04002FCF RID: 12239
	Cutting,
	// Token: 0x04002FD0 RID: 12240
	Tagging,
	// Token: 0x04002FD1 RID: 12241
	Gas,
	// Token: 0x04002FD2 RID: 12242
	Oven,
	// Token: 0x04002FD3 RID: 12243
	HotPlate,
	// Token: 0x04002FD4 RID: 12244
	Fryer,
	// Token: 0x04002FD5 RID: 12245
	Salad,
	// Token: 0x04002FD6 RID: 12246
	Mixer,
	// Token: 0x04002FD7 RID: 12247
	FinalStand,
	// Token: 0x04002FD8 RID: 12248
	Trash,
	// Token: 0x04002FD9 RID: 12249
	PrepingPopup,
	// Token: 0x04002FDA RID: 12250
	SlicingPopup,
	// Token: 0x04002FDB RID: 12251
	ContainersPopup,
	// Token: 0x04002FDC RID: 12252
	PuttingPopup,
	// Token: 0x04002FDD RID: 12253
	EndingPopup,
	// Token: 0x04002FDE RID: 12254
	MixingPopup,
	// Token: 0x04002FDF RID: 12255
	PrepingPhase,
	// Token: 0x04002FE0 RID: 12256
	SlicingPhase,
	// Token: 0x04002FE1 RID: 12257
	ContainersPhase,
	// Token: 0x04002FE2 RID: 12258
	PuttingPhase,
	// Token: 0x04002FE3 RID: 12259
	EndingPhase,
	// Token: 0x04002FE4 RID: 12260
	MixingFlippingPhase,
	// Token: 0x04002FE5 RID: 12261
	Notification,
	// Token: 0x04002FE6 RID: 12262
	NotificationFamilyOrder,
	// Token: 0x04002FE7 RID: 12263
	NotificationBroken,
	// Token: 0x04002FE8 RID: 12264
	NotificationSocial,
	// Token: 0x04002FE9 RID: 12265
	NotificationOrderCancelled,
	// Token: 0x04002FEA RID: 12266
	FirstFameLevel,
	// Token: 0x04002FEB RID: 12267
	FinalWindow,
	// Token: 0x04002FEC RID: 12268
	FinalWindowRefund,
	// Token: 0x04002FED RID: 12269
	CookingNinja
}
