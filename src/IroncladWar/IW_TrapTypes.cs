/*
 * Sets up every trap kind the battlefield uses: an ID enum, one shared IW_TrapType object per
 * kind, and a Load method that fills each object with display text, movement-blocking flags and
 * callbacks, then registers it with IW_Archetypes under its ID. The objects start empty and get
 * their fields only in Load, so Load has to run before they are used. Gameplay callbacks
 * (TrapTriggered when a marcher enters, TrapUpdate from board state, TrapAttack returning whether
 * the trap acted) change a square's trap by calling battlefield.DeployTrap with the type, a small
 * state number and a team, often inside a queued IW_CustomEvent. The visual callbacks,
 * EnqueueStateAnimations and EnqueueTriggerAnimations, compare trap.State with nextState to pick
 * prefabs, animator states and sounds, and store the components they create on the trap for later
 * calls. Some kinds work together through board state: pressure plates gate flame jets, and shield
 * generators switch an aura on the Dmitry unit.
 */
using System.Linq;
using Impeller;
using UnityEngine;
using Vector3 = Impeller.Vector3;

namespace IroncladWar {
    /// <summary>
    /// Static and never instantiated: every trap kind is a static field, and the only method, Load,
    /// changes those objects in place.
    /// </summary>
    public static class IW_TrapTypes {

        /// <summary>
        /// Values are implicit and sequential from Invalid = 0, so Flag is 1 and InvisibleBlocker
        /// is 20, as the trailing markers note. Inserting or reordering a member shifts the number
        /// of every member after it, which changes any value already stored or compared as a
        /// number.
        /// </summary>
        public enum ID {
            Invalid,
            Flag,
            BearTrap,
            GoldVein,
            SupplyDrop,
            Mortar,
            Explosives,
            Mud,
            FlameJets,
            Rocks,
            Road,
            SingleArtillery,
            RovingArtillery,
            FortressWall,
            NarrowPassage,
            PileOfCash,
            Building,
            Barrels,
            Wreckage,
            DiningTable,
            InvisibleBlocker, // 20
            RanchFenceTop,
            RanchFenceBottom,
            ShieldGenerator,
            Porch,
            AlbanyRocks,
            BostonRocks,
            MojaveRocks,
            SkirmishGenerator,
            SkirmishControls,
            SentryRail, // 30
            PressurePlate,
            MoneyCrate,
            SentryRailTop,
            SentryRailBottom,
            BagsOfFlour,
            PrepTable1,
            PrepTable2,
            BelgianAnthracite,
            CoalStash,
            InvisibleMarkerA, // 40
            InvisibleMarkerB,
            NarrowPassage2,
            FortPhantomBlocker,
            FPTrapDoor_TopRight,
            FPTrapDoor_TopLeft,
            FPTrapDoor_BottomRight,
            FPTrapDoor_BottomLeft,
            NarrowPassageAlpine,
            NarrowPassageCastle,
            VersaillesFountainWreckage, //50
            ArtilleryMarker,
            NarrowPassageAlpineSnow,
        };

        /// <summary>
        /// Each kind is one shared IW_TrapType object; readonly fixes only the reference, and Load
        /// sets its properties afterwards. Kinds are told apart by comparing a square's trap Type
        /// with these objects, as FlameJets.TrapUpdate does with PressurePlate. Fields without
        /// public are reachable only inside this class.
        /// </summary>
        public static readonly IW_TrapType Flag = new IW_TrapType();

        static readonly IW_TrapType BearTrap = new IW_TrapType();

        public static readonly IW_TrapType GoldVein = new IW_TrapType();

        static readonly IW_TrapType SupplyDrop = new IW_TrapType();

        public static readonly IW_TrapType Mortar = new IW_TrapType();

        static readonly IW_TrapType Explosives = new IW_TrapType();

        static readonly IW_TrapType Mud = new IW_TrapType();

        public static readonly IW_TrapType FlameJets = new IW_TrapType();

        static readonly IW_TrapType Rocks = new IW_TrapType();

        static readonly IW_TrapType Road = new IW_TrapType();

        static readonly IW_TrapType SingleArtillery = new IW_TrapType();

        static readonly IW_TrapType RovingArtillery = new IW_TrapType();

        static readonly IW_TrapType FortressWall = new IW_TrapType();

        public static readonly IW_TrapType NarrowPassage = new IW_TrapType();

        static readonly IW_TrapType PileOfCash = new IW_TrapType();

        static readonly IW_TrapType Building = new IW_TrapType();

        static readonly IW_TrapType Barrels = new IW_TrapType();

        static readonly IW_TrapType Wreckage = new IW_TrapType();

        static readonly IW_TrapType DiningTable = new IW_TrapType();

        public static readonly IW_TrapType InvisibleBlocker = new IW_TrapType();

        public static readonly IW_TrapType RanchFenceTop = new IW_TrapType();

        static readonly IW_TrapType RanchFenceBottom = new IW_TrapType();
        //守望哨塔
        public static readonly IW_TrapType ShieldGenerator = new IW_TrapType();

        public static readonly IW_TrapType Porch = new IW_TrapType();

        public static readonly IW_TrapType AlbanyRocks = new IW_TrapType();

        public static readonly IW_TrapType BostonRocks = new IW_TrapType();

        public static readonly IW_TrapType MojaveRocks = new IW_TrapType();

        static readonly IW_TrapType SkirmishGenerator = new IW_TrapType();

        static readonly IW_TrapType SkirmishControls = new IW_TrapType();

        static readonly IW_TrapType SentryRail = new IW_TrapType();

        public static readonly IW_TrapType PressurePlate = new IW_TrapType();

        public static readonly IW_TrapType MoneyCrate = new IW_TrapType();

        public static readonly IW_TrapType SentryRailTop = new IW_TrapType();

        static readonly IW_TrapType SentryRailBottom = new IW_TrapType();

        public static readonly IW_TrapType BagsOfFlour = new IW_TrapType();

        public static readonly IW_TrapType PrepTable1 = new IW_TrapType();

        public static readonly IW_TrapType PrepTable2 = new IW_TrapType();

        public static readonly IW_TrapType BelgianAnthracite = new IW_TrapType();

        public static readonly IW_TrapType CoalStash = new IW_TrapType();

        public static readonly IW_TrapType InvisibleMarkerA = new IW_TrapType();

        public static readonly IW_TrapType InvisibleMarkerB = new IW_TrapType();

        public static readonly IW_TrapType NarrowPassage2 = new IW_TrapType();
        //要塞 心脉
        public static readonly IW_TrapType FortPhantomBlocker = new IW_TrapType();

        public static readonly IW_TrapType FPTrapDoor_TopRight = new IW_TrapType();

        public static readonly IW_TrapType FPTrapDoor_TopLeft = new IW_TrapType();

        public static readonly IW_TrapType FPTrapDoor_BottomRight = new IW_TrapType();

        public static readonly IW_TrapType FPTrapDoor_BottomLeft = new IW_TrapType();

        public static readonly IW_TrapType NarrowPassageAlpine = new IW_TrapType();

        public static readonly IW_TrapType NarrowPassageCastle = new IW_TrapType();

        public static readonly IW_TrapType VersaillesFountainWreckage = new IW_TrapType();

        public static readonly IW_TrapType ArtilleryMarker = new IW_TrapType();

        public static readonly IW_TrapType NarrowPassageAlpineSnow = new IW_TrapType();


        /// <summary>
        /// Configures each kind in a fixed pattern: set Name and Description, set blocking and
        /// tooltip flags, assign callback lambdas, then call IW_Archetypes.RegisterFlavor so the
        /// enum ID maps to the configured object. The lambdas read IW_Creator.Instance() and other
        /// globals when the battlefield invokes them, not when Load runs.
        /// </summary>
        public static void Load() {
            Flag.Name = L._("Flag");
            Flag.Description = L._("Generates AP when captured by an infantry unit.");
            Flag.EntireSquareIsHoverable = true;
            // Visual side of a flag change. It compares the owner computed from the current state
            // with the owner from nextState and takes one of three paths. An empty nextState
            // returns before any visual or sound.
            Flag.EnqueueStateAnimations = (trap, nextState) => {
                if (!nextState.HasValue) {
                    return;
                }
                // Both owners come from IW_FlagAnimation.ComputeOwner. When they are equal and not
                // None, no animation is built, but the sound step below still runs.
                TrapOwner oldOwner = IW_FlagAnimation.ComputeOwner(trap.State);
                TrapOwner newOwner = IW_FlagAnimation.ComputeOwner(nextState);
                if (newOwner == TrapOwner.None) {
                    // 中性 只放在原来的地方， BuildTransitionFront 会在 0.5s 的时候放上去
                    trap.CreateTrap(OrderInSquare.TrapsBehindUnits, OrderInSquare.TrapsAboveUnits, IW_TrapTypes.ID.Flag);
                } else if (newOwner != oldOwner) {
                    // 尝试变为新的状态时
                    IW_FlagAnimation.BuildTransitionBack(newOwner, trap.trapFlag);
                    // Only the front transition receives oldOwner as well as newOwner; both
                    // transitions work on the same trap.trapFlag object.
                    IW_FlagAnimation.BuildTransitionFront(oldOwner, newOwner, trap.trapFlag);
                }

                // 播放音频
                if (nextState.Value.Team.HasValue) {
                    // The sound depends only on the next state's team. It plays on every change
                    // that ends with an owner, including a repeat for the same owner, and a
                    // neutral next state stays silent.
                    if (nextState.Value.Team.Value == TeamChoice.LeftTeam) {
                        Impeller.ISoundHandle soundHandle = Sounds.Trap.FlagCaptureFriendly;
						soundHandle.Play(default(Vector3));
                    } else {
                        Sounds.Trap.FlagCaptureFriendly.Play(default(Vector3));
                    }
                    
                }
            };
            // Capture on entry. Only marchers whose aspect has CanCaptureFlags can take the flag,
            // and only when its team differs from the entering player's team, so walking onto your
            // own flag does nothing. A capture redeploys the same trap type at state 0 under the
            // new team, marks varying information as changed and raises the UnitCapturesFlag
            // achievement event.
            Flag.TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => { // IH
                if (marcher.MarcherAspect.CanCaptureFlags && !currentTrapInstance.Team.ValueEquals(marcherOwner.Team)) {
                    // State 0 is always passed here; no flag code in this class uses any other
                    // state.
                    battlefield.DeployTrap(location, currentTrapInstance.Type, 0, marcherOwner.Team);
                    battlefield.FlagVaryingInformationAsChanged();
                    battlefield.TriggerAchievementEvent(AchievementEventType.UnitCapturesFlag,
                        marcher, Maybe.Nothing, Maybe.Nothing);
                }
            };
            // Binds ID.Flag to this configured instance. The same call ends each kind's block
            // below.
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.Flag, Flag);

            GoldVein.Name = L._("Gold Vein");
            GoldVein.Description = L._("Generates AP when occupied by an infantry unit.");
            GoldVein.EntireSquareIsHoverable = true;
            // Plays Attack on trap.trapGoldVein, the same object that the state animation below
            // resets to Default right after its CreateTrap call.
            GoldVein.EnqueueTriggerAnimations = trap => {
                trap.trapGoldVein.PlayAnimator("Attack");
            };
            // Calls CreateTrap with the GoldVein ID on every state change, whatever nextState
            // holds, and puts the animator back to Default.
            GoldVein.EnqueueStateAnimations = (trap, nextState) => {
                trap.CreateTrap(OrderInSquare.TrapsBehindUnits, OrderInSquare.TrapsAboveUnits, IW_TrapTypes.ID.GoldVein);
                trap.trapGoldVein.PlayAnimator("Default");
            };
            // Checks the occupant when asked to attack. A marcher whose aspect has
            // CanMineGoldVeins, or whose suit is Infantry, qualifies: the method returns true at
            // once and queues the payout as an IW_CustomEvent. A missing square, an empty square
            // or any other occupant returns false and queues nothing.
            GoldVein.TrapAttack = (battlefield, location, currentTrapInstance) => { // IHU (if the marcher is an infantry)
                var square = battlefield.GetSquare(location);
                if (square.HasValue) {
                    var marcher = square.Value.Item;
                    if (marcher.HasValue) {
                        if (marcher.Value.MarcherAspect.CanMineGoldVeins || (marcher.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)) {
                            // Inside the event, infantry animate the vein itself through
                            // PlayTrapAnimation, and other qualifying miners play UnitMinesForGold
                            // on themselves; both then play UnitGrantsAP. The closure uses the
                            // marcher captured at attack time and does not read the square again.
                            battlefield.QueueBattlefieldEvent(new IW_CustomEvent("mine for AP", () => {
                                battlefield.TriggerAchievementEvent(AchievementEventType.UnitMinesForGold, marcher.Value, Maybe.Nothing, Maybe.Nothing);
                                if (marcher.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                                    battlefield.PlayTrapAnimation(location);
                                } else {
                                    battlefield.PlayAnimation(marcher.Value, Animation.UnitMinesForGold);
                                }
                                battlefield.PlayAnimation(marcher.Value, Animation.UnitGrantsAP);
                                // The AP goes to the player found by the marcher's OwnerPlayerID.
                                // If Players has no such entry, the animations still play but no
                                // AP is added. Each qualifying attack yields exactly 1 AP.
                                Maybe<IW_Player> owner = battlefield.Players.Get(marcher.Value.OwnerPlayerID);
                                if (owner.HasValue) {
                                    owner.Value.AddActionPoints(1, true);
                                }
                            }));
                            return true;
                        }
                    }
                }
                return false;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.GoldVein, GoldVein);

            Mortar.Name = L._("Mortar");
            Mortar.Description = L._("Generates VP when occupied by an infantry unit.");
            Mortar.EntireSquareIsHoverable = true;
            // Chooses the mortar visual from the team and state in nextState. With a team, a new
            // or changed team takes precedence and plays the capture build with a sound. Otherwise
            // state 0 plays the fire build and state 1 the load build; state 0 with an unchanged
            // team comes from the fire event in TrapAttack below. Without a team, a mortar that
            // had an owner goes through the capture build for that old owner, and one with no
            // prior team builds its neutral visual from scratch.
            Mortar.EnqueueStateAnimations = (trap, nextState) => {
                if (!nextState.HasValue) {
                    return;
                }

                if (nextState.Value.Team.HasValue) {
                    // 设置所属阵营和时机
                    if(!trap.State.HasValue || !trap.State.Value.Team.ValueEquals(nextState.Value.Team.Value)) {
                        // 改变所属阵营（表示占领状态也会随之变换成满额）或者该Trap初始化占领
                        IW_MortarAnimation.BuildCapture1(trap.Square, nextState.Value.Team.Value, trap.trapMortar, true);
                        // LeftTeam gets the Capture sound and any other team gets the Uncapture
                        // sound.
                        if (nextState.Value.Team.Value == TeamChoice.LeftTeam) {
                            Sounds.Mortar.Capture.Play(default(Vector3));
                        } else {
                            Sounds.Mortar.Uncapture.Play(default(Vector3));
                        }
                    } else if(nextState.Value.State == 0) {
                        // Guide-mode hook inside the fire animation. While the guide is at
                        // Guide93PraiseAndTellAnother and BattlefieldWidget.guideFired is still
                        // false, the first firing sets guideFired, moves the guide to
                        // Guide93AfterPraiseAndTellAnother, stores that in the current profile
                        // slot and saves the profile. The guideFired flag stops later firings from
                        // repeating the save.
                        if (IW_Creator.Instance().GlobalConfig.GuideMode && IW_Creator.Instance().GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide93PraiseAndTellAnother && !IW_Creator.Instance().BattlefieldWidget.guideFired) {
                            IW_Creator.Instance().BattlefieldWidget.guideFired = true;
                            IW_Creator.Instance().GuideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide93AfterPraiseAndTellAnother;
                            IW_GameGlobal.CurrentProfile.Slot.guid = IroncladWar_GuideWidget.GuideName.Guide93AfterPraiseAndTellAnother;
                            IW_GameGlobal.CurrentProfile.Save();
                        }
                        IW_MortarAnimation.BuildFire1(trap.trapMortar);
                        Sounds.Mortar.Fire.Play(default(Vector3));
                    } else {
                        IW_MortarAnimation.BuildLoad1(trap.trapMortar);
                        Sounds.Mortar.Reload.Play(default(Vector3));
                    }
                } else {
                    // 变为中性
                    if(trap.State.HasValue && trap.State.Value.Team.HasValue) {
                        // Going from owned to neutral reuses the capture build with the extra
                        // false flag, passing the team that owned it.
                        IW_MortarAnimation.BuildCapture1(trap.Square, trap.State.Value.Team.Value, trap.trapMortar, false);
                    } else {
                        // 初始化在中性
                        int Z20 = IW_SquareOrder.GetOrder(7, trap.Square);
                        // The seven order values all depend on trap.Square. SetSortOrders takes
                        // them by position, so the argument order at that call decides which part
                        // gets which value, not the variable names.
                        int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                        int Z10 = IW_SquareOrder.GetOrder(18, trap.Square);
                        int Z04 = IW_SquareOrder.GetOrder(5, trap.Square);
                        int Z02 = IW_SquareOrder.GetOrder(2, trap.Square);
                        int Z03 = IW_SquareOrder.GetOrder(3, trap.Square);
                        int Z01 = IW_SquareOrder.GetOrder(6, trap.Square);
                        // The neutral mortar is built by hand. The prefab comes from the Trap
                        // resource set under the Trap_Mortar key, and its IroncladWar_TrapMortar
                        // component is kept on trap.trapMortar so the later capture, fire and load
                        // builds have a target.
                        var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                                IroncladWar_GlobalConfig.ResourcePath.Trap,
                                IroncladWar_GlobalConfig.ResourceKey.Trap_Mortar
                            );
                        trap.trapMortar = trap.CreateTrap(trapTransform)
                            .GetComponent<IroncladWar_TrapMortar>();
                        // Without that component, the error is logged and the method returns
                        // before any sort order is set, leaving trap.trapMortar null.
                        if (trap.trapMortar == null) {
                            Debug.LogError("TrapMortar 丢失");
                            return;
                        }
                        trap.trapMortar.SetSortOrders(Z20, Z15, Z10, Z04, Z02, Z03, Z01);
                    }
                }
            };
            // Capture on entry: an infantry marcher of a different team redeploys the mortar at
            // state 0 for its own team. A non-infantry marcher entering changes nothing here.
            Mortar.TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => {
                if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry && !currentTrapInstance.Team.ValueEquals(marcherOwner.Team)) {
                    battlefield.DeployTrap(location, currentTrapInstance.Type, 0, marcherOwner.Team);
                }
            };
            // Ties ownership to occupancy. The wanted team is the occupant's team only for
            // infantry, and none otherwise. When it differs from the current team, a redeploy at
            // state 0 is queued. So an infantry unit leaving, or being replaced by a non-infantry
            // unit, makes the mortar neutral again, and every change of owner resets the load
            // state to 0.
            Mortar.TrapUpdate = (battlefield, location, currentTrapInstance) => {
                var marcher = battlefield.GetSquare(location).ApplyOrDefault(Maybe.Nothing, square => square.Item);
                Maybe<TeamChoice> mortarTeam = Maybe.Nothing;
                if (marcher.HasValue && marcher.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                    mortarTeam = marcher.Value.MarcherAspect.Team;
                }
                if (currentTrapInstance.Team != mortarTeam) {
                    // The 0f delay puts the capture on the battlefield event queue instead of
                    // redeploying directly inside the update.
                    battlefield.QueueBattlefieldEvent(0f, new IW_CustomEvent("mortar capture", () => {
                        battlefield.DeployTrap(location, currentTrapInstance.Type, 0, mortarTeam);
                    }));
                }
            };
            // Two-step cycle driven by state. A neutral mortar never acts and returns false. An
            // owned mortar at state 0 only queues a redeploy to state 1. At state 1 it queues a
            // redeploy back to 0 with the fire animation, plus a second event that awards 1 VP.
            // Trace: captured at 0, attack 1 loads to 1, attack 2 fires and scores, attack 3 loads
            // again, so an owner that keeps the mortar scores on every second attack.
            Mortar.TrapAttack = (battlefield, location, currentTrapInstance) => {
                if (!currentTrapInstance.Team.HasValue) {
                    return false;
                }
                if (currentTrapInstance.State == 0) {
                    battlefield.QueueBattlefieldEvent(0f, new IW_CustomEvent("mortar reload", () => {
                        battlefield.DeployTrap(location, currentTrapInstance.Type, 1, currentTrapInstance.Team);
                    }));
                    return true;
                }
                // A LeftTeam mortar plays MortarFiredRight; any other team plays MortarFiredLeft.
                bool fireRight = (currentTrapInstance.Team.Value == TeamChoice.LeftTeam);
                battlefield.QueueBattlefieldEvent(0f, new IW_CustomEvent("mortar fire", () => {
                    battlefield.DeployTrap(location, currentTrapInstance.Type, 0, currentTrapInstance.Team);
                    battlefield.PlayAnimation(location, fireRight ? Animation.MortarFiredRight : Animation.MortarFiredLeft);
                }));
                // Queued with a 1f delay, after the fire event. It awards exactly 1 VP to the
                // mortar's team, passing location.J, and raises the mortar scoring achievement for
                // that team.
                battlefield.QueueBattlefieldEvent(1f, new IW_CustomEvent("mortar hit and vp return", () => {
                    battlefield.AwardVictoryPoints(currentTrapInstance.Team.Value, 1, location.J, null);
                    battlefield.TriggerAchievementEvent(AchievementEventType.TeamScoresVictoryPointsByFiringMortar, Maybe.Nothing, Maybe.Nothing, currentTrapInstance.Team.Value);
                }));
                return true;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.Mortar, Mortar);

            FlameJets.Name = L._("Flame Jets");
            FlameJets.Description = L._("Deals damage to occupying units.");
            // Trigger visual: plays Attack on trap.trapFlame and the flame jet sound together.
            FlameJets.EnqueueTriggerAnimations = trap => {
                trap.trapFlame.PlayAnimator("Attack");
                Sounds.Attack.FlameJets.Play(default(Vector3));
            };
            // Flame visuals follow the 0/1 state. When both the current and next state are
            // present, 0 to 1 plays EngageOn, 1 to 0 plays EngageOff, and any other pair, such as
            // 1 to 1, plays nothing. When either state is absent, the flame prefab is created and
            // its IroncladWar_TrapFlame is stored in trap.trapFlame for the animator calls above.
            FlameJets.EnqueueStateAnimations = (trap, nextState) => {
                if (trap.State.HasValue && nextState.HasValue) {
                    if (nextState.Value.State == 1 && trap.State.Value.State == 0) {
                        trap.trapFlame.PlayAnimator("EngageOn");
                    } else if (nextState.Value.State == 0 && trap.State.Value.State == 1) {
                        trap.trapFlame.PlayAnimator("EngageOff");
                    }
                } else {// 这个 else 用于初始化，初始是OFF
                    var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                            IroncladWar_GlobalConfig.ResourcePath.Trap,
                            IroncladWar_GlobalConfig.ResourceKey.Trap_Flame
                        );
                    var trap_ = trap.CreateTrap(trapTransform).GetComponent<IroncladWar_TrapFlame>();
                    trap.trapFlame = trap_;
                    trap_.SetSortingLayers(new OrderInSquare[2], trap.Square);

                }
            };
            // Only a lit jet (state 1) acts. It queues the trap animation and then an attack event
            // on this square for 8 damage that sets units on fire, and returns true. At state 0 it
            // returns false and queues nothing, so whether a unit is hurt depends on TrapUpdate
            // having switched the jet on.
            FlameJets.TrapAttack = (battlefield, location, currentTrapInstance) => { // IHU
                if (currentTrapInstance.State == 1) {
                    battlefield.QueueBattlefieldEvent(new IW_CustomEvent("play trap animation", () => {
                        battlefield.PlayTrapAnimation(location);
                    }));
                    battlefield.QueueBattlefieldEvent(new IW_AttackEvent {
                        Damage = 8,
                        HitAnimation = Animation.UnitHitGenerically,
                        Target = location,
                        SetsUnitsOnFire = true
                    });
                    return true;
                }
                return false;
            };
            // Works out on or off from the board. The jet is on only when a unit other than a
            // RocketAutomaton stands in its square and, if any pressure plate exists anywhere, at
            // least one plate has a team.
            FlameJets.TrapUpdate = (battlefield, location, currentTrapInstance) => {
                bool unitInSquare = false;
                bool pressurePlateInBattlefield = false;
                bool pressurePlateHasTeam = false;
                var square = battlefield.GetSquare(location);
                if (square.HasValue) {
                    unitInSquare = square.Value.Item.HasValue && square.Value.Item.Value.MarcherAspect.MarcherStats != IW_CardTypes.RocketAutomaton;
                    // Both scans walk every square. A plate gets its team from
                    // PressurePlate.TrapUpdate and TrapTriggered, which give it the team of the
                    // unit standing on it.
                    pressurePlateInBattlefield = battlefield.Squares.Select(squareAndLocation => squareAndLocation.Square).Any(
                        otherSquare => otherSquare.TrapState.HasValue && otherSquare.TrapState.Value.Type == PressurePlate
                    );
                    pressurePlateHasTeam = battlefield.Squares.Select(squareAndLocation => squareAndLocation.Square).Any(otherSquare =>
                        otherSquare.TrapState.HasValue && otherSquare.TrapState.Value.Type == PressurePlate && otherSquare.TrapState.Value.Team.HasValue
                    );
                }
                // && binds tighter than ||, so this reads: !unitInSquare || (a plate exists && no
                // plate has a team). Trace: unit present and no plates gives 1; unit present and
                // two plates with no team gives 0; one of those plates owned gives 1; an empty
                // square gives 0 in every case. A missing square leaves all three flags false and
                // gives 0.
                int newState = (!unitInSquare || pressurePlateInBattlefield && !pressurePlateHasTeam) ? 0 : 1;
                // Redeploys only when the state actually changes, and always with no team, so the
                // jet stays neutral and its state carries the whole meaning.
                if (currentTrapInstance.State != newState) {
                    battlefield.DeployTrap(location, currentTrapInstance.Type, newState, Maybe.Nothing);
                }
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.FlameJets, FlameJets);

            NarrowPassage.Name = L._("Narrow Passage");
            NarrowPassage.Description = L._("Blocks the movement of ironclads, but provides armor to infantry.");
            // Rebuilds the cover visual on every state change, whatever nextState holds. The
            // prefab needs children named Back and Front that carry SpriteRenderers:
            // Transform.Find returns null for a missing child, and the chained GetComponent would
            // then throw. Back and Front get the same two per-square orders that the mortar uses
            // for Z15 and Z10.
            NarrowPassage.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_InfantryCover
                    );
                var trap_ = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                int Z10 = IW_SquareOrder.GetOrder(18, trap.Square);
                trap_.Find("Back").GetComponent<SpriteRenderer>().sortingOrder = Z15;
                trap_.Find("Front").GetComponent<SpriteRenderer>().sortingOrder = Z10;
            };
            // Only BlocksBots is set for this kind; BlocksInfantry is not assigned and keeps
            // whatever IW_TrapType starts with.
            NarrowPassage.BlocksBots = true;
            // Armor grant. An infantry occupant gets the AddArmor aura, is flagged as changed and
            // plays UnitBuffed, and the method returns true. A missing square, an empty square or
            // a non-infantry occupant returns false. Because the call repeats each round,
            // ActivateAura runs again for an infantry unit that stays in place.
            NarrowPassage.TrapAttack = (battlefield, location, currentTrapInstance) => { // the TrapAttack event is fired when an infantry unit enters the square with this type of trap, and right before the start of each round (as if the infantry just entered the square this turn)
                var square = battlefield.GetSquare(location);
                if (square.HasValue && square.Value.Item.HasValue) {
                    var marcher = square.Value.Item.Value;
                    if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                        marcher.MarcherAspect.ActivateAura(IW_AuraTypes.AddArmor);
                        battlefield.FlagUnitAsChanged(marcher);
                        battlefield.PlayAnimation(marcher, Animation.UnitBuffed);
                        return true;
                    }
                }
                return false;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.NarrowPassage, NarrowPassage);

            // Unnamed obstacle: blocks both bots and infantry and has no visuals or callbacks,
            // only the registration.
            InvisibleBlocker.Name = string.Empty;
            InvisibleBlocker.BlocksBots = true;
            InvisibleBlocker.BlocksInfantry = true;
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.InvisibleBlocker, InvisibleBlocker);

            RanchFenceTop.Name = L._("Fence");
            RanchFenceTop.BlocksBots = true;
            RanchFenceTop.BlocksInfantry = true;
            RanchFenceTop.Description = L._("Blocks the movement of units, but not attacks.");
            // Enqueues an empty IW_TrapAnimation array, so a state change produces no visible
            // animation for the fence.
            RanchFenceTop.EnqueueStateAnimations=(trap, nextState) => {
                trap.Enqueue(new IW_TrapAnimation[]{
                    });
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.RanchFenceTop, RanchFenceTop);

            // With no current state, the generator visual is created and idles on. After that,
            // only a LeftTeam next state switches it off; any other team, no team or an empty
            // nextState switches it on, with the matching sound. This matches TrapUpdate, where
            // only LeftTeam ownership counts against the shield.
            ShieldGenerator.Name = L._("Shield Generator");
            ShieldGenerator.Description = L._("Prevents all damage to Dmitry. Disabled when occupied by an infantry unit.");
            ShieldGenerator.EnqueueStateAnimations = (trap, nextState) => {
                if (!trap.State.HasValue) {
                    trap.CreateTrap(OrderInSquare.TrapsBehindUnits, OrderInSquare.TrapsAboveUnits, IW_TrapTypes.ID.ShieldGenerator);
                    trap.trapShieldGenerator.PlayAnimator("IdleOn");
                } else if (nextState.HasValue && nextState.Value.Team.ValueEquals(TeamChoice.LeftTeam)) {
                    trap.trapShieldGenerator.PlayAnimator("SwitchOff");
                    Sounds.Trap.ShieldGeneratorOff.Play(default(Vector3));
                } else {
                    trap.trapShieldGenerator.PlayAnimator("SwitchOn");
                    Sounds.Trap.ShieldGeneratorOn.Play(default(Vector3));
                }
            };
            // The first part uses the mortar's capture-by-occupancy rule: an infantry occupant
            // sets the wanted team, anything else means none, and a mismatch queues a redeploy at
            // state 0.
            ShieldGenerator.TrapUpdate = (battlefield, location, currentTrapInstance) => {

                var marcher = battlefield.GetSquare(location).ApplyOrDefault(Maybe.Nothing, square => square.Item);
                Maybe<TeamChoice> generatorTeam = Maybe.Nothing;
                if (marcher.HasValue && marcher.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                    generatorTeam = marcher.Value.MarcherAspect.Team;
                }
                if (currentTrapInstance.Team != generatorTeam) {
                    battlefield.QueueBattlefieldEvent(0f, new IW_CustomEvent("shield generator capture", () => {
                        battlefield.DeployTrap(location, currentTrapInstance.Type, 0, generatorTeam);
                    }));
                }

                // True when any square holds this trap type with a team other than LeftTeam,
                // neutral included. Trace: one generator held by LeftTeam and one held by no one
                // gives true; every generator held by LeftTeam gives false.
                bool someTeamHasShieldGenerator = battlefield.Squares.Any(x => x.Square.TrapState.ApplyOrDefault(false, trap => trap.Type == currentTrapInstance.Type && (!trap.Team.ValueEquals(TeamChoice.LeftTeam))));
                // Takes the first marcher on the board whose stats are Dmitry. With none on the
                // board, nothing more happens, and any second Dmitry is ignored.
                var dmitryMaybe = Utility.GetValuesFromMaybes(battlefield.Squares.Select(square => square.Square.Item)).Where(entity => entity.MarcherAspect.MarcherStats == IW_CardTypes.Dmitry).FirstOrNothing();
                if (dmitryMaybe.HasValue) {
                    // The aura is switched only when it disagrees with the flag, so
                    // FlagUnitAsChanged is called only on a real change.
                    if (someTeamHasShieldGenerator && !dmitryMaybe.Value.MarcherAspect.HasDmitryShieldAura) {
                        dmitryMaybe.Value.MarcherAspect.ActivateAura(IW_AuraTypes.DmitryShield);
                        battlefield.FlagUnitAsChanged(dmitryMaybe.Value);
                    } else if (!someTeamHasShieldGenerator && dmitryMaybe.Value.MarcherAspect.HasDmitryShieldAura) {
                        dmitryMaybe.Value.MarcherAspect.DeactivateAura(IW_AuraTypes.DmitryShield);
                        battlefield.FlagUnitAsChanged(dmitryMaybe.Value);
                    }
                }
            };
            // Capture on entry, same rule as the mortar: infantry of another team take the
            // generator at state 0 straight away.
            ShieldGenerator.TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => {
                if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry && !currentTrapInstance.Team.ValueEquals(marcherOwner.Team)) {
                    battlefield.DeployTrap(location, currentTrapInstance.Type, 0, marcherOwner.Team);
                }
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.ShieldGenerator, ShieldGenerator);

            // Another unnamed blocker, configured like InvisibleBlocker.
            Porch.Name = string.Empty;
            Porch.BlocksBots = true;
            Porch.BlocksInfantry = true;
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.Porch, Porch);

            AlbanyRocks.Name = L._("Rocks");
            AlbanyRocks.BlocksBots = true;
            AlbanyRocks.BlocksInfantry = true;
            AlbanyRocks.Description = L._("Blocks the movement of units.");
            // Creates the rock sprite and gives its root SpriteRenderer the per-square order that
            // the cover's Back part also uses. A missing renderer is logged, so the prefab is
            // expected to carry one on its root.
            AlbanyRocks.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_AlbanyRock
                    );
                var trapTransform4 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                var spriteRenderer = trapTransform4.GetComponent<SpriteRenderer>();
                if(spriteRenderer == null) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                spriteRenderer.sortingOrder = Z15;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.AlbanyRocks, AlbanyRocks);

            BostonRocks.Name = L._("Rocks");
            BostonRocks.BlocksBots = true;
            BostonRocks.BlocksInfantry = true;
            BostonRocks.Description = L._("Blocks the movement of units.");
            // Same build as the Albany rocks; only the Trap_BostonRock prefab key differs.
            BostonRocks.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_BostonRock
                    );
                var trapTransform3 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                var spriteRenderer = trapTransform3.GetComponent<SpriteRenderer>();
                if(spriteRenderer == null) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                spriteRenderer.sortingOrder = Z15;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.BostonRocks, BostonRocks);

            MojaveRocks.Name = L._("Rocks");
            MojaveRocks.BlocksBots = true;
            MojaveRocks.BlocksInfantry = true;
            MojaveRocks.Description = L._("Blocks the movement of units, but not attacks.");
            // Same single-sprite build again, with the Trap_MojaveRock prefab.
            MojaveRocks.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_MojaveRock
                    );
                var trapTransform2 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                var spriteRenderer = trapTransform2.GetComponent<SpriteRenderer>();
                if(spriteRenderer == null) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                spriteRenderer.sortingOrder = Z15;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.MojaveRocks, MojaveRocks);

            PressurePlate.Name = L._("Pressure Plate");
            PressurePlate.Description = L._("Enables the Flame Jets when occupied by a unit.");
            // Only an empty nextState skips Enqueue. The team case and the no-team case both
            // enqueue an empty animation array, so the plate shows no visual change either way.
            PressurePlate.EnqueueStateAnimations = (trap, nextState) => {
                if (nextState.HasValue) {
                    if (nextState.Value.Team.HasValue) {
                        trap.Enqueue(new IW_TrapAnimation[]{
                        });
                    } else {
                        trap.Enqueue(new IW_TrapAnimation[]{
                        });
                    }
                }
            };
            // Unlike the mortar and the shield generator, any occupant controls the plate,
            // whatever its suit. FlameJets.TrapUpdate reads this team, so any unit standing here
            // lets every occupied flame jet switch on.
            PressurePlate.TrapUpdate = (battlefield, location, currentTrapInstance) => {
                var marcher = battlefield.GetSquare(location).ApplyOrDefault(Maybe.Nothing, square => square.Item);
                Maybe<TeamChoice> controllingTeam = Maybe.Nothing;
                if (marcher.HasValue) {
                    controllingTeam = marcher.Value.MarcherAspect.Team;
                }
                if (currentTrapInstance.Team != controllingTeam) {
                    battlefield.QueueBattlefieldEvent(0f, new IW_CustomEvent("pressure plate capture", () => {
                        battlefield.DeployTrap(location, currentTrapInstance.Type, 0, controllingTeam);
                    }));
                }
            };
            // A marcher from a different team takes the plate at state 0 as soon as it enters,
            // without waiting for TrapUpdate.
            PressurePlate.TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => {
                if (!currentTrapInstance.Team.ValueEquals(marcherOwner.Team)) {
                    battlefield.DeployTrap(location, currentTrapInstance.Type, 0, marcherOwner . Team );
                }
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.PressurePlate, PressurePlate);

            MoneyCrate.Name = L._("Supply Crate");
            MoneyCrate.Description = L._("Grants 4 AP when captured by a unit.");
            // Left empty, so state updates change nothing visible for the crate.
            MoneyCrate.EnqueueStateAnimations = (trap, nextState) => {

            };
            // No team or suit check: any marcher that enters gives its owner 4 AP, plays
            // UnitGrantsAP and removes the crate, all at once rather than through a queued event,
            // so the crate pays out only once.
            MoneyCrate.TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => { // IH
                marcherOwner.AddActionPoints(4, true);
                battlefield.PlayAnimation(marcher, Animation.UnitGrantsAP);
                battlefield.RemoveTrap(location);
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.MoneyCrate, MoneyCrate);

            SentryRailTop.Name = L._("Sentry Rails");
            SentryRailTop.BlocksBots = true;
            SentryRailTop.BlocksInfantry = true;
            SentryRailTop.Description = L._("Blocks the movement of units, but not the Warehouse Sentry.");
            // Same single-sprite build as the rocks, using the Trap_SentryRails prefab.
            SentryRailTop.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_SentryRails
                    );
                var trapTransform1 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                var spriteRenderer = trapTransform1.GetComponent<SpriteRenderer>();
                if (spriteRenderer == null) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                spriteRenderer.sortingOrder = Z15;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.SentryRailTop, SentryRailTop);

            BagsOfFlour.Name = L._("Bags of Flour");
            BagsOfFlour.BlocksBots = true;
            BagsOfFlour.BlocksInfantry = true;
            BagsOfFlour.Description = L._("Blocks the movement of units.");
            // Same single-sprite build, using the Trap_BagsOfFlour prefab.
            BagsOfFlour.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_BagsOfFlour
                    );
                var trapTransform5 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                var spriteRenderer = trapTransform5.GetComponent<SpriteRenderer>();
                if(spriteRenderer == null) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                spriteRenderer.sortingOrder = Z15;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.BagsOfFlour, BagsOfFlour);

            PrepTable1.Name = L._("Prep Table");
            PrepTable1.BlocksBots = true;
            PrepTable1.BlocksInfantry = true;
            PrepTable1.Description = L._("Blocks the movement of units.");
            // Sets the order on every active SpriteRenderer under the prefab, counting up from the
            // base value in hierarchy order: with a base of 40 and three renderers they get 40, 41
            // and 42. GetComponentsInChildren returns an empty array rather than null when it
            // finds none, so an empty prefab only logs and the loop does nothing.
            PrepTable1.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_OnionCook
                    );
                var trapTransform6 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                var spriteRenderers = trapTransform6.GetComponentsInChildren<SpriteRenderer>();
                if (spriteRenderers == null || spriteRenderers.Length == 0) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                for (int i = 0; i < spriteRenderers.Length; i++) {
                    spriteRenderers[i].sortingOrder = Z15 + i;
                }
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.PrepTable1, PrepTable1);

            PrepTable2.Name = L._("Prep Table");
            PrepTable2.BlocksBots = true;
            PrepTable2.BlocksInfantry = true;
            PrepTable2.Description = L._("Blocks the movement of units.");
            PrepTable2.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_PotatoCook
                    );
                var trapTransform9 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                // Passes true, so inactive children are included as well, unlike PrepTable1; their
                // orders count up in the same way.
                var spriteRenderers = trapTransform9.GetComponentsInChildren<SpriteRenderer>(true);
                if (spriteRenderers == null || spriteRenderers.Length == 0) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                for (int i =0;i < spriteRenderers.Length;i++) {
                    spriteRenderers[i].sortingOrder = Z15 + i;
                }
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.PrepTable2, PrepTable2);

            BelgianAnthracite.Name = L._("Belgian Anthracite");
            BelgianAnthracite.Description = L._("Can be picked up by Zebulon.");
            // Enqueues nothing visible on state changes.
            BelgianAnthracite.EnqueueStateAnimations = (trap, nextState) => {
                trap.Enqueue(new IW_TrapAnimation[]{
                    // nothing
                });
            };
            // Acts only for a marcher whose stats are BanditZebulon; any other marcher leaves the
            // trap where it is. BlockTimeline reserves the 0.85 s before the swap is queued.
            BelgianAnthracite.TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => { // IH
                // NOTE: This is hardcoding a specific two-stage transition in Zebulon's story. We hard-code this amount of time, because we've packaged this animation into the strengthen card.
                const float timeForTransitionOutAndIn = 0.85f;
                if (marcher.MarcherAspect.MarcherStats == IW_CardTypes.BanditZebulon) {
                    battlefield.BlockTimeline(timeForTransitionOutAndIn);
                    // Inside the event, the trap is removed, the old marcher is taken off the
                    // grid, and a new BanditZebulonReturn marcher for the same owner is deployed
                    // at this location. Removing the old marcher first leaves the square free for
                    // the new one.
                    battlefield.QueueBattlefieldEvent(new IW_CustomEvent("swap zebulon", () => {
                        battlefield.RemoveTrap(location);
                        battlefield.RemoveMarcherFromGrid(marcher, Maybe.Nothing);
                        battlefield.DeployMarcher(location, battlefield.CreateMarcher(IW_CardTypes.BanditZebulonReturn, marcherOwner, false), false, true, false);
                    }));
                }
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.BelgianAnthracite, BelgianAnthracite);

            CoalStash.Name = L._("Coal Stash");
            CoalStash.Description = L._("Can be picked up by an ironclad to gain 5 fuel.");
            CoalStash.EnqueueStateAnimations = (trap, nextState) => {
                trap.Enqueue(new IW_TrapAnimation[]{
                    // nothing
                });
            };
            // The suit check runs inside the queued event. Only an Ironclad gains 5 fuel, plays
            // UnitBuffed and the CoalStash sound, and removes the stash. Other marchers still
            // queue the event, but it does nothing and the stash stays.
            CoalStash.TrapTriggered = (battlefield, location, marcher, marcherOwner, currentTrapInstance, marcherEnteredSquareJustNow) => { // IH
                battlefield.QueueBattlefieldEvent(new IW_CustomEvent("pick up coal", () => {
                    if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad) {
                        battlefield.AddFuel(marcher, 5);
                        battlefield.PlayAnimation(marcher, Animation.UnitBuffed);
                        battlefield.PlaySound(Sound.CoalStash);
                        battlefield.RemoveTrap(location);
                    }
                }));
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.CoalStash, CoalStash);

            // Both blocking flags are set to false explicitly; with no name and no callbacks,
            // these markers only take the trap slot of a square.
            InvisibleMarkerA.Name = string.Empty;
            InvisibleMarkerA.BlocksBots = false;
            InvisibleMarkerA.BlocksInfantry = false;
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.InvisibleMarkerA, InvisibleMarkerA);

            InvisibleMarkerB.Name = string.Empty;
            InvisibleMarkerB.BlocksBots = false;
            InvisibleMarkerB.BlocksInfantry = false;
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.InvisibleMarkerB, InvisibleMarkerB);


            // Same rules as NarrowPassage: it blocks bots, leaves BlocksInfantry unassigned and
            // grants armor to infantry. Its state animation is empty, so no cover prefab is shown.
            NarrowPassage2.Name = L._("Narrow Passage");
            NarrowPassage2.BlocksBots = true;
            NarrowPassage2.Description = L._("Blocks the movement of ironclads, but provides armor to infantry.");
            NarrowPassage2.EnqueueStateAnimations = (trap, nextState) => {
                trap.Enqueue(new IW_TrapAnimation[]{
                    // nothing
                    });
            };
            // Same body as NarrowPassage.TrapAttack. The narrow passage variants each carry their
            // own copy, so a change to the armor rule must be repeated in all of them.
            NarrowPassage2.TrapAttack = (battlefield, location, currentTrapInstance) => { // the TrapAttack event is fired when an infantry unit enters the square with this type of trap, and right before the start of each round (as if the infantry just entered the square this turn)
                var square = battlefield.GetSquare(location);
                if (square.HasValue && square.Value.Item.HasValue) {
                    var marcher = square.Value.Item.Value;
                    if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                        marcher.MarcherAspect.ActivateAura(IW_AuraTypes.AddArmor);
                        battlefield.FlagUnitAsChanged(marcher);
                        battlefield.PlayAnimation(marcher, Animation.UnitBuffed);
                        return true;
                    }
                }
                return false;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.NarrowPassage2, NarrowPassage2);

            // Blocks both bots and infantry, has a Name but no Description, and an empty state
            // animation.
            FortPhantomBlocker.Name = L._("Heart of the Factory");
            FortPhantomBlocker.BlocksBots = true;
            FortPhantomBlocker.BlocksInfantry = true;
            FortPhantomBlocker.EnqueueStateAnimations = (trap, nextState) => {
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.FortPhantomBlocker, FortPhantomBlocker);

            // The four trap door kinds share one shape: a Name, HideTooltip set, an empty state
            // animation and no gameplay callbacks. Only their enum IDs differ.
            FPTrapDoor_TopRight.Name = L._("Trap Door");
            FPTrapDoor_TopRight.HideTooltip = true;
            FPTrapDoor_TopRight.EnqueueStateAnimations = (trap, nextState) => {
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.FPTrapDoor_TopRight, FPTrapDoor_TopRight);

            FPTrapDoor_TopLeft.Name = L._("Trap Door");
            FPTrapDoor_TopLeft.HideTooltip = true;
            FPTrapDoor_TopLeft.EnqueueStateAnimations = (trap, nextState) => {
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.FPTrapDoor_TopLeft, FPTrapDoor_TopLeft);

            FPTrapDoor_BottomRight.Name = L._("Trap Door");
            FPTrapDoor_BottomRight.HideTooltip = true;
            FPTrapDoor_BottomRight.EnqueueStateAnimations = (trap, nextState) => {
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.FPTrapDoor_BottomRight, FPTrapDoor_BottomRight);

            FPTrapDoor_BottomLeft.Name = L._("Trap Door");
            FPTrapDoor_BottomLeft.HideTooltip = true;
            FPTrapDoor_BottomLeft.EnqueueStateAnimations = (trap, nextState) => {
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.FPTrapDoor_BottomLeft, FPTrapDoor_BottomLeft);

            NarrowPassageAlpine.Name = L._("Narrow Passage");
            NarrowPassageAlpine.Description = L._("Blocks the movement of ironclads, but provides armor to infantry.");
            // Alpine variant: the same Back and Front build as NarrowPassage, using the
            // Trap_InfantryCoverAlpineGrass prefab.
            NarrowPassageAlpine.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_InfantryCoverAlpineGrass
                    );
                var trap_ = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                int Z10 = IW_SquareOrder.GetOrder(18, trap.Square);
                trap_.Find("Back").GetComponent<SpriteRenderer>().sortingOrder = Z15;
                trap_.Find("Front").GetComponent<SpriteRenderer>().sortingOrder = Z10;
            };
            // Setting a property after the lambdas makes no difference, because nothing here runs
            // until the battlefield invokes the callbacks.
            NarrowPassageAlpine.BlocksBots = true;
            // Same armor rule as the other narrow passages.
            NarrowPassageAlpine.TrapAttack = (battlefield, location, currentTrapInstance) => { // the TrapAttack event is fired when an infantry unit enters the square with this type of trap, and right before the start of each round (as if the infantry just entered the square this turn)
                var square = battlefield.GetSquare(location);
                if (square.HasValue && square.Value.Item.HasValue) {
                    var marcher = square.Value.Item.Value;
                    if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                        marcher.MarcherAspect.ActivateAura(IW_AuraTypes.AddArmor);
                        battlefield.FlagUnitAsChanged(marcher);
                        battlefield.PlayAnimation(marcher, Animation.UnitBuffed);
                        return true;
                    }
                }
                return false;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.NarrowPassageAlpine, NarrowPassageAlpine);

            NarrowPassageCastle.Name = L._("Narrow Passage");
            NarrowPassageCastle.Description = L._("Blocks the movement of ironclads, but provides armor to infantry.");
            // Castle variant of the same Back and Front build, using the Trap_InfantryCover3
            // prefab.
            NarrowPassageCastle.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_InfantryCover3
                    );
                var trap_ = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                int Z10 = IW_SquareOrder.GetOrder(18, trap.Square);
                trap_.Find("Back").GetComponent<SpriteRenderer>().sortingOrder = Z15;
                trap_.Find("Front").GetComponent<SpriteRenderer>().sortingOrder = Z10;
            };
            NarrowPassageCastle.BlocksBots = true;
            // Same armor rule as the other narrow passages.
            NarrowPassageCastle.TrapAttack = (battlefield, location, currentTrapInstance) => { // the TrapAttack event is fired when an infantry unit enters the square with this type of trap, and right before the start of each round (as if the infantry just entered the square this turn)
                var square = battlefield.GetSquare(location);
                if (square.HasValue && square.Value.Item.HasValue) {
                    var marcher = square.Value.Item.Value;
                    if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                        marcher.MarcherAspect.ActivateAura(IW_AuraTypes.AddArmor);
                        battlefield.FlagUnitAsChanged(marcher);
                        battlefield.PlayAnimation(marcher, Animation.UnitBuffed);
                        return true;
                    }
                }
                return false;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.NarrowPassageCastle, NarrowPassageCastle);

            VersaillesFountainWreckage.Name = L._("Fountain");
            VersaillesFountainWreckage.BlocksBots = true;
            VersaillesFountainWreckage.BlocksInfantry = true;
            VersaillesFountainWreckage.Description = L._("Blocks the movement of units, but not attacks.");
            // Same single-sprite build as the rocks, using the Trap_FountainWreckage prefab.
            VersaillesFountainWreckage.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_FountainWreckage
                    );
                var trapTransform10 = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                var spriteRenderer = trapTransform10.GetComponent<SpriteRenderer>();
                if(spriteRenderer == null) {
                    Debug.LogError("SpriteRenderer 丢失");
                }
                spriteRenderer.sortingOrder = Z15;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.VersaillesFountainWreckage, VersaillesFountainWreckage);

            // Only display text and visuals are set for this kind; it has no TrapTriggered,
            // TrapUpdate or TrapAttack here.
            ArtilleryMarker.Name = L._("Artillery Marker");
            ArtilleryMarker.Description = L._("Artillery will strike this square at the beginning of the next turn.");
            // With a nextState, the marker is built and sorted, its Animator is kept in
            // trap.Trap_ArtilleryMarkerAnim, and Appear plays with the mark sound. With an empty
            // nextState, only Disappear is played on that stored Animator, so an earlier call with
            // a state must already have created it.
            ArtilleryMarker.EnqueueStateAnimations = (trap, nextState) => {
                if (nextState.HasValue) {
                    var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                            IroncladWar_GlobalConfig.ResourcePath.Trap,
                            IroncladWar_GlobalConfig.ResourceKey.Trap_ArtilleryMarker
                        );
                    var trapTransform11 = trap.CreateTrap(trapTransform);
                    int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                    var spriteRenderer = trapTransform11.GetComponent<SpriteRenderer>();
                    if (spriteRenderer == null) {
                        Debug.LogError("SpriteRenderer 丢失");
                    }
                    spriteRenderer.sortingOrder = Z15;
                    trap.Trap_ArtilleryMarkerAnim = trapTransform11.GetComponent<Animator>();
                    trap.Trap_ArtilleryMarkerAnim.Play("Appear");
                    Sounds.ArtilleryMark.Play(default(Vector3));
                } else {
                    trap.Trap_ArtilleryMarkerAnim.Play("Disappear");
                }
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.ArtilleryMarker, ArtilleryMarker);

            NarrowPassageAlpineSnow.Name = L._("Narrow Passage");
            NarrowPassageAlpineSnow.Description = L._("Blocks the movement of ironclads, but provides armor to infantry.");
            // Snow variant of the same Back and Front build, using the
            // Trap_InfantryCoverAlpineSnow prefab.
            NarrowPassageAlpineSnow.EnqueueStateAnimations = (trap, nextState) => {
                var trapTransform = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(
                        IroncladWar_GlobalConfig.ResourcePath.Trap,
                        IroncladWar_GlobalConfig.ResourceKey.Trap_InfantryCoverAlpineSnow
                    );
                var trap_ = trap.CreateTrap(trapTransform);
                int Z15 = IW_SquareOrder.GetOrder(4, trap.Square);
                int Z10 = IW_SquareOrder.GetOrder(18, trap.Square);
                trap_.Find("Back").GetComponent<SpriteRenderer>().sortingOrder = Z15;
                trap_.Find("Front").GetComponent<SpriteRenderer>().sortingOrder = Z10;
            };
            NarrowPassageAlpineSnow.BlocksBots = true;
            // Same armor rule as the other narrow passages: infantry occupants are buffed and the
            // method returns true, and anything else returns false.
            NarrowPassageAlpineSnow.TrapAttack = (battlefield, location, currentTrapInstance) => { // the TrapAttack event is fired when an infantry unit enters the square with this type of trap, and right before the start of each round (as if the infantry just entered the square this turn)
                var square = battlefield.GetSquare(location);
                if (square.HasValue && square.Value.Item.HasValue) {
                    var marcher = square.Value.Item.Value;
                    if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry) {
                        marcher.MarcherAspect.ActivateAura(IW_AuraTypes.AddArmor);
                        battlefield.FlagUnitAsChanged(marcher);
                        battlefield.PlayAnimation(marcher, Animation.UnitBuffed);
                        return true;
                    }
                }
                return false;
            };
            IW_Archetypes.RegisterFlavor(Archetype.Trap, ID.NarrowPassageAlpineSnow, NarrowPassageAlpineSnow);
        }

        
    }
}
