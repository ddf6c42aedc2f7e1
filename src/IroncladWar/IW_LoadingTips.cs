/*
 * Fixed list of localized loading-screen tips, each with embedded newlines that break it into
 * lines.
 */
namespace IroncladWar
{
    public static class IW_LoadingTips
    {
		public static readonly string[] Tips = new[]
		{
			"装甲技能只能抵挡1伤害的攻击，\n对于超过1伤害的攻击，受到全部伤害",
			"对于每次移动两格以上的单位，\n可在移动过程中暂停它。",
			"增加伤害的卡牌，也能提升治疗效果。",
			"每当你赢得1个胜利点，\n你的对手将得到2石油作为补偿。",
			"不太明白战场上机甲或士兵的能力？\n点击并按住它进行查看。",
			"战斗节奏太慢？\n试试屏幕右下方的加速按钮。",
		};
    }
}
