/*
 * Checks the battlefield's rules on units built by the tests themselves: attacks, healing, the
 * armor and damage auras, attack ranges and the guided deck draw. Deploy puts a bare infantry unit
 * with chosen health and damage on a square. Hit queues an attack from the right team and runs one
 * short update, so the event is applied before the next assertion. Player 1 is on the left team,
 * so Hit strikes its units as an enemy.
 */
namespace IroncladWar.Tests
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Impeller;
	using Xunit;

	public class BattleRulesTests
	{
		/// <summary>
		/// The card carries only what these rules read: a suit, health and one primary weapon's
		/// damage.
		/// </summary>
		static IW_Entity Deploy(IW_Battlefield battlefield, int playerID, Index2 square, int health, int damage)
		{
			var card = new IW_CardType { Suit = CardSuit.Infantry };
			card.Marcher.Health = health;
			card.Equipment.Slot = EquipmentSlot.Primary;
			card.Equipment.Damage = damage;
			var unit = battlefield.CreateMarcher(card, battlefield.Players[playerID], false);
			battlefield.DeployMarcher(square, unit, false, false, true);
			return unit;
		}

		static void Hit(IW_Battlefield battlefield, Index2 square, int damage, bool bypassArmor = false, params IW_AuraType[] auras)
		{
			battlefield.QueueBattlefieldEvent(new IW_AttackEvent { Target = square, Damage = damage, InflictingTeam = TeamChoice.RightTeam, BypassArmorAndInvulnerability = bypassArmor, AurasApplied = auras });
			// One update of a hundredth of a second applies the queued event, so callers can
			// assert right after.
			battlefield.Update(0.01f);
		}

		[Fact]
		public void AttackDamagesHealsAndSparesItsOwnTeam()
		{
			var battlefield = TestGame.NewBattlefield();
			var unit = Deploy(battlefield, 1, new Index2(2, 1), 3, 1);
			// 3 health less 2 damage leaves 1.
			Hit(battlefield, new Index2(2, 1), 2);
			Assert.Equal(1, unit.MarcherAspect.CurrentHealth);
			// An attack from the unit's own left team changes nothing.
			battlefield.QueueBattlefieldEvent(new IW_AttackEvent { Target = new Index2(2, 1), Damage = 1, InflictingTeam = TeamChoice.LeftTeam });
			battlefield.Update(0.01f);
			Assert.Equal(1, unit.MarcherAspect.CurrentHealth);
			// Negative damage heals: 1 + 5 would be 6, but health stops at the starting 3.
			Hit(battlefield, new Index2(2, 1), -5);
			Assert.Equal(3, unit.MarcherAspect.CurrentHealth);
		}

		[Fact]
		public void ArmorAuraDeflectsSingleDamageHitsForOneTurn()
		{
			var battlefield = TestGame.NewBattlefield();
			var unit = Deploy(battlefield, 1, new Index2(2, 2), 3, 1);
			// A zero-damage hit only applies the aura.
			Hit(battlefield, new Index2(2, 2), 0, false, IW_AuraTypes.AddArmor);
			Assert.True(unit.MarcherAspect.Armored);
			// The armor takes a one-damage hit whole.
			Hit(battlefield, new Index2(2, 2), 1);
			Assert.Equal(3, unit.MarcherAspect.CurrentHealth);
			// Bypassing armor lets the same one damage through, 3 down to 2.
			Hit(battlefield, new Index2(2, 2), 1, true);
			Assert.Equal(2, unit.MarcherAspect.CurrentHealth);
			// A two-damage hit is not deflected and takes the last 2.
			Hit(battlefield, new Index2(2, 2), 2);
			Assert.Equal(0, unit.MarcherAspect.CurrentHealth);
			// One aura update ends the armor.
			unit.MarcherAspect.UpdateAndRemoveAuras(battlefield);
			Assert.False(unit.MarcherAspect.Armored);
		}

		[Fact]
		public void DamageBonusAuraRaisesDamageThroughTheNextAttackPhase()
		{
			var battlefield = TestGame.NewBattlefield();
			var unit = Deploy(battlefield, 1, new Index2(3, 0), 2, 1);
			// Base damage 1 becomes 2 under the aura.
			Hit(battlefield, new Index2(3, 0), 0, false, IW_AuraTypes.JagerDamageBonus);
			Assert.Equal(2, unit.MarcherAspect.EffectiveDamage);
			// Activating the same aura again does not stack.
			unit.MarcherAspect.ActivateAura(IW_AuraTypes.JagerDamageBonus);
			Assert.Equal(2, unit.MarcherAspect.EffectiveDamage);
			// The bonus outlasts one aura update and ends at the second, back to 1.
			unit.MarcherAspect.UpdateAndRemoveAuras(battlefield);
			Assert.Equal(2, unit.MarcherAspect.EffectiveDamage);
			unit.MarcherAspect.UpdateAndRemoveAuras(battlefield);
			Assert.Equal(1, unit.MarcherAspect.EffectiveDamage);
		}

		[Fact]
		public void RangePatternGivesOffsetsNearestFirstMirroredForTheRightTeam()
		{
			// Rows are split by '/', and X marks an attacked square; with no O, the first column
			// lies one step ahead of the unit, so "X" gives (1,0) and "XX" gives (1,0) and (2,0).
			Assert.Equal(new[] { new Index2(1, 0) }, new IW_AttackRange("X").Offsets);
			Assert.Equal(new[] { new Index2(1, 0), new Index2(2, 0) }, new IW_AttackRange("XX").Offsets);
			// Three rows centre on the unit's row, and the nearest square, straight ahead, comes
			// first.
			Assert.Equal(new[] { new Index2(1, 0), new Index2(1, -1), new Index2(1, 1) }, new IW_AttackRange("X/X/X").Offsets);
			// O marks the unit's own square, so offsets can reach behind and to the sides; equally
			// near squares keep reading order.
			Assert.Equal(new[] { new Index2(0, -1), new Index2(-1, 0), new Index2(1, 0), new Index2(0, 1) }, new IW_AttackRange(".X./XOX/.X.").Offsets);
			// Shuffling keeps the nearest offset first and only reorders the rest.
			var shuffled = IW_AttackRange.ShuffleAttackOffsets(new IW_AttackRange("X/X/X").Offsets, new RandomGenerator()).ToList();
			Assert.Equal(new Index2(1, 0), shuffled[0]);
			Assert.Equal(new[] { -1, 1 }, shuffled.Skip(1).Select(o => o.J).OrderBy(j => j));

			var battlefield = TestGame.NewBattlefield();
			// Units of players 1 and 2 side by side in row 1 each get the other as their only
			// target, so the right team's unit reaches toward lower columns.
			var target = Deploy(battlefield, 1, new Index2(3, 1), 2, 1);
			var attacker = Deploy(battlefield, 2, new Index2(4, 1), 2, 1);
			Assert.Equal(new[] { target }, battlefield.GetAttackTargets(attacker));
			Assert.Equal(new[] { attacker }, battlefield.GetAttackTargets(target));
		}

		[Fact]
		public void GuidedReshuffleOfAShortDiscardPileDrawsTheGuidesCardFirst()
		{
			var battlefield = TestGame.NewBattlefield();
			var guide = IW_Creator.Instance().GuideWidget;
			var before = guide.CurrentGuide;
			// The guide widget is shared, so its step is restored in finally for the other tests.
			try
			{
				// Each guide step is paired with the card the guided draw must give first.
				foreach (var (step, first) in new[] { (IroncladWar_GuideWidget.GuideName.Guide80StartGame4, IW_CardTypes.Scout), (IroncladWar_GuideWidget.GuideName.Guide89StartGame5, IW_CardTypes.InexperiencedRiflemen) })
				{
					guide.CurrentGuide = step;
					var deck = new IW_PlayerDeck(battlefield, battlefield.Players[1]);
					var cards = new[] { IW_CardTypes.Maneuver, IW_CardTypes.Scout, IW_CardTypes.InexperiencedRiflemen };
					deck.AddCards(cards);
					// Four draws from three cards: the first is an ephemeral card of the guide's
					// type, added on top, and the other three are the deck's own cards in any
					// order.
					var drawn = Enumerable.Range(0, 4).Select(i => deck.Draw().Value).ToList();
					Assert.True(drawn[0].IsEphemeral && drawn[0].Type == first);
					Assert.Equal(cards.OrderBy(c => c.Name), drawn.Skip(1).Select(c => c.Type).OrderBy(c => c.Name));
				}
			}
			finally
			{
				guide.CurrentGuide = before;
			}
		}
	}
}
