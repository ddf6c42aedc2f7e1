/*
 * Checks the card catalogue after load and what played cards do on a fresh battlefield. Play
 * builds a pending action for a card held by player 1 and runs the action it resolves to at once,
 * returning whether it succeeded, so the tests go past the hand and the network.
 */
namespace IroncladWar.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Impeller;
	using Xunit;

	public class CardTests
	{
		// Runs the action the battlefield takes for a played card of this suit.
		static bool Play(IW_Battlefield battlefield, IW_CardType card, params IW_IBattlefieldTarget[] targets)
		{
			var player = battlefield.Players[1];
			// Player 1 plays on the left team, so units it deploys are left-team units.
			var pending = new IW_PendingBattlefieldAction(new IW_CardInstance(card, 1, false, false), player.PlayerID, targets);
			return pending.GetAction()(battlefield, player, pending.Targets);
		}

		[Fact]
		public void LoadRegistersEveryNamedCardOnceAndRefusesASecondRegistration()
		{
			TestGame.Boot();
			var registered = IW_Archetypes.GetByType<IW_CardType>();
			// Every public static IW_CardType field counts as a named card; adding or removing one
			// changes the expected 126.
			var named = typeof(IW_CardTypes).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(IW_CardType)).ToArray();
			Assert.Equal(126, named.Length);
			foreach (var field in named)
			{
				var card = (IW_CardType)field.GetValue(null);
				Assert.Single(registered, c => ReferenceEquals(c, card));
				// The ID enum member must have the same name as the field, since Enum.Parse looks
				// it up by the field's name.
				Assert.Same(card, IW_Archetypes.GetByID(IW_ContentID.Make(Archetype.Card, Enum.Parse<IW_CardTypes.ID>(field.Name))));
				Assert.False(string.IsNullOrEmpty(card.Name));
				Assert.NotEmpty(card.TargetEnumerators);
			}

			var impostor = new IW_CardType();
			// A second card under an existing ID may throw or be ignored; either way it must not
			// be registered, and the first card keeps the ID.
			try { IW_Archetypes.RegisterFlavor(Archetype.Card, IW_CardTypes.ID.Maneuver, impostor); } catch (Exception) { }
			Assert.DoesNotContain(IW_Archetypes.GetByType<IW_CardType>(), c => ReferenceEquals(c, impostor));
			Assert.Same(IW_CardTypes.Maneuver, IW_Archetypes.GetByID(IW_CardTypes.Maneuver.ContentID));
		}

		[Fact]
		public void DeployCardPutsItsUnitOnTheGrid()
		{
			var battlefield = TestGame.NewBattlefield();
			var square = new Index2(0, 1);
			Assert.True(Play(battlefield, IW_CardTypes.LightChassis, new IW_BattlefieldTargetSquare(square)));
			var unit = battlefield.GetSquare(square).Value.Item.Value;
			Assert.Same(IW_CardTypes.LightChassis, unit.MarcherAspect.MarcherStats);
			Assert.Equal(TeamChoice.LeftTeam, unit.MarcherAspect.Team);
			Assert.Equal(IW_CardTypes.LightChassis.Marcher.Health, unit.MarcherAspect.CurrentHealth);
		}

		[Fact]
		public void PartCardEquipsAFriendlyIronclad()
		{
			var battlefield = TestGame.NewBattlefield();
			Assert.True(Play(battlefield, IW_CardTypes.PrototypeChassis, new IW_BattlefieldTargetSquare(new Index2(0, 2))));
			var unit = battlefield.GetSquare(new Index2(0, 2)).Value.Item.Value;
			// With one friendly chassis on the field, the revolver's first target enumerator
			// yields exactly that one target.
			var target = IW_CardTypes.Revolver.TargetEnumerators[0](IW_CardTypes.Revolver, battlefield, battlefield.Players[1], new IW_IBattlefieldTarget[0]).Single();
			Assert.True(Play(battlefield, IW_CardTypes.Revolver, target));
			Assert.Same(IW_CardTypes.Revolver, unit.MarcherAspect.Equipment[EquipmentSlot.Primary].Card);
			// The armed unit's effective damage is the revolver's damage alone.
			Assert.Equal(IW_CardTypes.Revolver.Equipment.Damage, unit.MarcherAspect.EffectiveDamage);
		}
	}
}
