// The battle's assets, as the Resources folder and the prefabs would hold them: every unit, building, castle,
// tower and summon of the unit databases (by key, with its race's skills), the shells, EffectPool's effects,
// "Frame Gold Select", the build-grid marker and the AudioSettings with a clip for each tag the game plays.
// Built from the game's own components with placeholder art.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Data;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.Effects;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
using Assets._Scripts.Game.GamePlayer.OrderableActions.HumanSkills;
using Assets._Scripts.Game.GamePlayer.OrderableActions.Naga;
using Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills;
using Assets._Scripts.Game.GamePlayer.OrderableActions.Undead;
using Assets._Scripts.Game.GamePlayer.PassiveSkills;
using Assets._Scripts.Game.GamePlayer.PassiveSkills.Human;
using Assets._Scripts.Game.GamePlayer.PassiveSkills.Naga;
using Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature;
using Assets._Scripts.Game.GamePlayer.PassiveSkills.Undead;
using Assets._Scripts.Game.GamePlayer.Shells;
using Assets._Scripts.Game.GamePlayer.Sync;
using Assets._Scripts.Game.GamePlayer.TimeActions;
using UnityEngine;
using UnityStandIn;
using static Example.Scenery;
using AudioSettings = Assets._Scripts.AudioControl.AudioSettings;

namespace Example
{
    internal static class BattleAssets
    {
        // NetServices.Prefabs: the fighting units, which UpgradeUnit names by index.
        internal static GameObject[] Units;
        // BuildPlace.BuildingNames and, per race, the buildings a player or the bot can place.
        internal static Dictionary<UserData.RaceType, string[]> Buildings = new Dictionary<UserData.RaceType, string[]>();
        internal static EffectPool.IdEffect[] Effects;
        internal static EffectPool.IdLocalEffect[] LocalEffects;
        internal static Collider BuildMarker;
        internal static AudioSettings Audio;

        // Tags the game plays through AudioPlayer: those in its code and those set on the prefabs below.
        static readonly HashSet<string> Tags = new HashSet<string> { "SmallBomb", "PlayerHill", "AttackAura", "PlayerArmorAura" };
        static Material _material;

        internal static void Register()
        {
            using (Engine.AssetScope())
            {
                _material = new Material((Shader)null) { name = "Placeholder" };
                Shells();
                EffectsOf();
                Marker();
                Frame();
                var units = new List<GameObject>();
                foreach (var (race, database) in new[] { (UserData.RaceType.Human, UnitDatabases.Human), (UserData.RaceType.Nature, UnitDatabases.Nature), (UserData.RaceType.Naga, UnitDatabases.Naga) })
                {
                    foreach (var data in database.UnitsData)
                    {
                        var prefab = data.key.Contains("Castle") || data.key.Contains("Tower") ? Fort(data)
                            : data.unitStats.isBuilding ? Building(data)
                            : Fighter(data);
                        if (!data.unitStats.isBuilding && data.linkedKey != "") units.Add(prefab);
                        Defaults(prefab);
                        Engine.RegisterAsset(data.key, prefab);
                    }
                    Buildings[race] = database.UnitsData.Where(d => d.unitStats.isBuilding && d.linkedKey != "").Select(d => d.key).ToArray();
                }
                Units = units.ToArray();
                AudioSettingsOf();
            }
        }

        // ---- units ----

        static GameObject Fighter(UnitData data)
        {
            var stats = data.unitStats;
            var go = Body(data.key, new Vector3(0, 0.5f, 0), Vector3.one);
            var view = Add<PhotonView>(go);
            Add<BasicObjectSync>(go, ("PhotonView", view));
            Add<ObjectStats>(go).SetFromUnitStats(stats);
            Add<DynamicTarget>(go, ("HpBar", HpBar(go, 1.5f)), ("IsRegistaratedTarget", data.key != "Cyclone"));
            var artillery = data.key == "Catapult";
            if (artillery) Add<ArtilleryTarget>(go, ("PlayersLeyer", new[] { "Command1", "Command2" }), ("_mirage", Mirage(go)));
            else Add<MeleeWarriorTarget>(go);
            Add<EffectController>(go);
            Add<Timer>(go);
            Add<BasicPlayerController>(go);
            Add<DeathAction>(go, ("orger", 1), ("AttackAnimName", "Death"), ("EndTime", 1f), ("GroundLevel", -1f));
            Add<BashAction>(go, ("order", 2));
            if (stats.speed > 0)
                Add<HexMoveAction>(go, ("orger", 20), ("isCanInvoke", true), ("AnimControlVar", "Speed"), ("GroundLevel", stats.isFly ? 2f : 0.4f),
                    ("SpeedToStartAnimation", stats.speed), ("audioTag", Tag("Step")));
            if (stats.maxDamage > 0) Attack(go, data);
            if (data.linkedKey != "")
                Add<ObjectUpgrader>(go, ("Levels", new[] { Upgrade(40, 3, 0), Upgrade(60, 4, 1), Upgrade(80, 6, 1) }));
            Add<Animator>(go);
            Add<ObjectMoveSync>(go);
            Add<ObjectAnimatorSync>(go);
            Add<ObjectAttackSync>(go);
            Add<EffectControllerSync>(go);
            Add<ObjectTimerSwitch>(go);
            if (data.linkedKey == "" && data.key != "Forest Spider Boss") Add<LifeTime>(go, ("lifeTime", data.key == "Cyclone" ? 8f : 30f));
            if (Skills.TryGetValue(data.key, out var skills)) skills(go);
            return go;
        }

        static void Attack(GameObject go, UnitData data)
        {
            var ranged = data.unitStats.maxRange > 150;
            var fields = new List<(string, object)>
            {
                ("orger", 10), ("AttackAnimName", "Attack"), ("AnimControlVar", "AttackType"), ("AttackAnimTime", 1f), ("TimeToDamage", 0.4f),
                ("AttackParametrs", ranged ? new[] { AttackParametr.Ranged, data.unitStats.attackType == AttackType.Magic ? AttackParametr.Magic : AttackParametr.Physics }
                                           : new[] { AttackParametr.Melee, AttackParametr.Physics }),
                ("audioTag", Tag(ranged ? "Shot" : "Hit")),
            };
            if (!ranged)
            {
                if (data.key == "Knight") Add<DoubleAttack>(go, ("order", 10), ("AttackAnimName", "Attack"), ("AnimControlVar", "AttackType"), ("TimeToDamage", 0.3f),
                    ("AttackParametrs", new[] { AttackParametr.Melee, AttackParametr.Physics }), ("audioTag", Tag("Hit")));
                else Add<AttackAction>(go, fields.ToArray());
                return;
            }
            var shell = data.key.Contains("Castle") || data.key.Contains("Tower") || data.key == "Archer" || data.key == "Dryad" ? "Arrow"
                : data.key == "Catapult" ? "Stone" : data.key == "Harpooner" || data.key == "Sea Serpent" ? "Harpoon" : "Magic Bolt";
            fields.Add(("ShelPrefabName", shell));
            fields.Add(("ShelOffset", new Vector3(0, 1.5f, 0)));
            if (data.key == "Catapult") Add<DistanceDependentAttackAction>(go, fields.ToArray());
            else if (data.key == "Archer")
            {
                fields.Add(("ps_emitEffect", Particles("Bowstring", go.transform)));
                Add<RangedAttackActionWithEmitEffect>(go, fields.ToArray());
            }
            else Add<RangedAttackAction>(go, fields.ToArray());
        }

        static UnitUpgrade Upgrade(float hp, float damage, float defence) => new UnitUpgrade
        {
            Cost = 50,
            UnitStats = new UnitStats { hp = hp, minDamage = damage, maxDamage = damage, defence = defence, maxRange = 0, speed = 0, attakSpeed = 0 },
        };

        // The artillery's aim point when it has no live enemy in sight: a target of its own that takes no damage.
        static TempTarget Mirage(GameObject owner)
        {
            var go = Obj(owner.name + " Aim", owner.transform);
            var view = Add<PhotonView>(go);
            Add<BasicObjectSync>(go, ("PhotonView", view));
            Add<ObjectStats>(go, ("hp", 1000f), ("defType", DefType.Unarmored));
            return Add<TempTarget>(go);
        }

        // ---- buildings, castles and towers ----

        static GameObject Building(UnitData data)
        {
            var go = Body(data.key, new Vector3(0, 0.5f, 0), new Vector3(2, 1, 2));
            var view = Add<PhotonView>(go);
            Add<BasicBuildingSync>(go, ("PhotonView", view));
            Add<ObjectStats>(go).SetFromUnitStats(data.unitStats);
            Add<StaticTarget>(go, ("HpBar", HpBar(go, 2.5f)), ("defType", DefType.Fortired));
            Add<EffectController>(go);
            Add<Timer>(go);
            Add<UnitGrid>(go, ("IsRadial", true), ("Radius", 1));
            Add<BasicPlayerController>(go);
            Stages(go);
            Add<DeathAction>(go, ("orger", 1), ("EndTime", 1f), ("GroundLevel", 0f));
            var progress = Obj("Progress", go.transform, new Vector3(0, 2.5f, 0));
            Add<MeshRenderer>(progress).material = _material;
            var time = Obj("Time", progress.transform);
            Add<BuildingProgress>(progress, ("VisualizeTime", true), ("TimeSec", Add<TextMesh>(time)));
            Add<ObjectSpawnAction>(go, ("objectName", data.linkedKey), ("spawnCount", 2), ("BuildingProgress", progress.GetComponent<BuildingProgress>()));
            Add<BuildingDeathSync>(go);
            Add<BuildingPositionSync>(go);
            return go;
        }

        // A castle or tower: a building that shoots whatever comes near.
        static GameObject Fort(UnitData data)
        {
            var castle = data.key.Contains("Castle");
            // BuildPlace raises the castles to 3.4 above the ground; towers stand on their cell like the rest.
            var go = castle ? Body(data.key, new Vector3(0, -2.4f, 0), new Vector3(4, 2, 4)) : Body(data.key, new Vector3(0, 0.6f, 0), new Vector3(2, 2, 2));
            var view = Add<PhotonView>(go);
            Add<BasicBuildingSync>(go, ("PhotonView", view));
            Add<ObjectStats>(go).SetFromUnitStats(data.unitStats);
            Add<DynamicTarget>(go, ("HpBar", HpBar(go, 4f)));
            Add<MeleeWarriorTarget>(go);
            Add<EffectController>(go);
            Add<Timer>(go);
            Add<UnitGrid>(go, ("IsRadial", true), ("Radius", castle ? 2 : 1));
            Add<BasicPlayerController>(go);
            Stages(go);
            Add<DeathAction>(go, ("orger", 1), ("EndTime", 1f), ("GroundLevel", 0f));
            Attack(go, data);
            Add<BuildStatsMonitor>(go, ("typeBuild", Enum.Parse(typeof(BuildStatsMonitor).GetNestedType("TypeBuild", System.Reflection.BindingFlags.NonPublic), castle ? "Castle" : "Tower")));
            Add<BuildingDeathSync>(go);
            Add<BuildingPositionSync>(go);
            if (Skills.TryGetValue(data.key, out var skills)) skills(go);
            return go;
        }

        // The building's model, its damaged model at half health and the ruin left at the end.
        static void Stages(GameObject go)
        {
            var whole = Obj("Model", go.transform);
            var damaged = Obj("Damaged Model", go.transform, false);
            var ruin = Obj("Ruin", go.transform, false);
            Add<StepDestroyAction>(go, ("orger", 0), ("object_destroy_0", whole), ("object_destroy_1", damaged), ("object_destroy_2", ruin));
        }

        static GameObject Body(string name, Vector3 center, Vector3 size)
        {
            var go = Obj(name);
            Add<BoxCollider>(go, ("m_Center", center), ("m_Size", size));
            return go;
        }

        static HpBar HpBar(GameObject owner, float height)
        {
            var bar = Obj("HpBar", owner.transform, new Vector3(0, height, 0));
            Add<MeshRenderer>(bar).material = _material;
            return Add<HpBarQuad>(bar);
        }

        // ---- the skills of each race's units (every skill class is carried by someone) ----

        static T Skill<T>(GameObject go, float rollback, float duration, params (string, object)[] fields) where T : Component
        {
            var skill = Add<T>(go, ("rollbackTime", rollback), ("duration", duration), ("audioTag", Tag(typeof(T).Name)));
            return Builder.Set(skill, fields);
        }

        static readonly Dictionary<string, Action<GameObject>> Skills = new Dictionary<string, Action<GameObject>>
        {
            // Human
            ["Footman"] = go =>
            {
                Skill<Defend>(go, 0, 0);
                Skill<Bash>(go, 0, 1.5f, ("percent", 20f), ("Damage", 10f));
                Skill<ArmorAuraAction>(go, 6, 4, ("defenceIncrease", 3f), ("radius", 200f));
                Skill<MeleeAttackEffect>(go, 0, 0, ("effect", Particles("Swing", go.transform)));
            },
            ["Knight"] = go =>
            {
                Skill<CleavingAttack>(go, 0, 0, ("DamagePercent", 40f));
                Skill<ReflectMeleeDamage>(go, 0, 0);
                Skill<VampiricAura>(go, 12, 5, ("order", 4), ("radius", 300f), ("percent", 20f));
            },
            ["Archer"] = go =>
            {
                Skill<CriticalStrike>(go, 0, 0, ("critPercent", 20f), ("attackScale", 2f));
                Skill<Evade>(go, 0, 0, ("evadePercent", 20f));
            },
            ["Catapult"] = go =>
            {
                Skill<SplashDamage>(go, 0, 0, ("Percent", 40f), ("Radius", 150f));
                Skill<HN_ArteleryEmitEffect>(go, 0, 0);
            },
            ["Priest"] = go =>
            {
                Skill<BlessingActions>(go, 8, 5, ("order", 3), ("aditiveHp", 40f), ("radius", 300f));
                Skill<RessurectionActions>(go, 15, 0, ("order", 4));
                Skill<HolyPowerAction>(go, 10, 5, ("order", 5), ("radius", 400f), ("percent", 25f));
            },
            ["Wizard"] = go =>
            {
                Skill<ChamberAction>(go, 8, 0, ("order", 3), ("damage", 120f), ("radius", 150f), ("searchRadius", 400f));
                Skill<ChainLighting>(go, 0, 0, ("percent", 25f), ("Radius", 200f), ("CountTarget", 3), ("Damage", 40f), ("reduceDamagePercent", 25f));
            },
            ["Castle_HUMAN"] = go => Skill<CallToArms>(go, 0, 0, ("Percent", 15f), ("activateTime", 1f)),
            // Nature
            ["Treant"] = go =>
            {
                Skill<NL_TreantDeath>(go, 0, 0, ("order", 0), ("death_effect", Particles("Treant Fall", go.transform)), ("ps_body_treant", Particles("Treant Bark", go.transform)));
                Skill<TreantsSprout>(go, 15, 0, ("order", 5), ("summonObject", "Sapling"), ("summonCount", 1));
                Skill<HardenedSkin>(go, 0, 0);
                Skill<Thorns>(go, 0, 0);
                Skill<Taunt>(go, 10, 4, ("order", 4));
                Skill<Slumber>(go, 12, 3);
            },
            ["Golem"] = go =>
            {
                Skill<NL_GolemAttack>(go, 0, 0);
                Skill<Pulverize>(go, 0, 0);
                Skill<ResistantSkin>(go, 0, 0);
                Skill<SpellImmune>(go, 0, 0);
                Skill<GrabTree>(go, 0, 0);
                Skill<Split>(go, 0, 0, ("order", 0), ("UnitName", "Rock Golem"), ("activateTime", 0.5f));
            },
            ["Dryad"] = go =>
            {
                Skill<SlowPoison>(go, 0, 3, ("percent", 30f), ("DamagePerSec", 5f));
                Skill<AbolishMagic>(go, 0, 0);
                Skill<Web>(go, 10, 3, ("order", 4));
                Skill<Incorporeal>(go, 0, 0);
                Skill<SpellRezist>(go, 0, 0, ("percent", 40f));
            },
            ["Broodmother"] = go =>
            {
                Skill<Infest>(go, 12, 4, ("order", 4));
                Skill<CorrosiveBeath>(go, 0, 0, ("Radius", 150f));
                Skill<Manaburn>(go, 0, 0);
                Skill<FeralRage>(go, 0, 4);
            },
            ["Druid"] = go =>
            {
                Skill<NaturesTouch>(go, 6, 0, ("order", 3));
                Skill<Rejuvenation>(go, 10, 4, ("order", 4));
                Skill<NaturesAura>(go, 3, 0, ("radius", 300f), ("hpPerSecond", 8f));
                Skill<SummonTreants>(go, 20, 0, ("order", 5), ("summonObject", "Sapling"), ("summonCount", 2), ("searchRadiys", 300f));
                Skill<Banish>(go, 14, 4, ("order", 6));
            },
            ["Wisp"] = go =>
            {
                Skill<CallOfNature>(go, 0, 0, ("order", 0), ("ps_effectExplosion", Particles("Wisp Burst", go.transform)), ("ps_bodyWisp", Particles("Wisp Glow", go.transform)));
                Skill<Cyclone>(go, 15, 5, ("order", 4));
                Skill<AbolishMagicAOE>(go, 0, 0);
            },
            ["Cyclone"] = go => Skill<CycloneAura>(go, 1, 2),
            ["Forest Spider Boss"] = go => Skill<Rot>(go, 1, 0),
            // Naga
            ["Myrmidon"] = go =>
            {
                Skill<DamageReduce>(go, 0, 0);
                Skill<Thornshell>(go, 0, 0, ("returnPercent", 20f));
            },
            ["Tidewarden"] = go =>
            {
                Skill<LegendaryShellResistance>(go, 0, 0);
                Skill<AttackReduceAura>(go, 3, 3);
            },
            ["Harpooner"] = go =>
            {
                Skill<BouncingAttack>(go, 0, 0, ("Radius", 250f));
                Skill<PoisonSplesh>(go, 0, 0, ("percent", 25f), ("Radius", 200f), ("CountTarget", 3), ("Damage", 30f));
            },
            ["Sea Serpent"] = go =>
            {
                Skill<PlagueAttack>(go, 0, 4, ("percent", 25f), ("DamagePerSec", 6f));
                Skill<VampireAttack>(go, 0, 0);
            },
            ["Siren"] = go =>
            {
                Skill<ControlEnamy>(go, 20, 0, ("order", 4), ("searchRadiys", 400f));
                Skill<Purge>(go, 10, 4, ("order", 5));
                Skill<RestoreArea>(go, 2, 0);
            },
            ["Tidecaller"] = go =>
            {
                Skill<Tsunami>(go, 25, 0, ("order", 4), ("damage", 120f));
                Skill<Earthquake>(go, 12, 3, ("order", 5), ("searchRadiys", 450f), ("attackRadius", 200f), ("damage", 60f));
            },
        };

        // ---- shells, effects and the rest ----

        static void Shells()
        {
            var arc = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1.5f), new Keyframe(0.5f, 0));
            Shell<Shell>("Arrow", arc);
            Shell<Shell>("Magic Bolt", arc);
            Shell<RotateShell>("Harpoon", arc);
            var stone = Shell<BombShell>("Stone", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.4f, 4f), new Keyframe(0.8f, 0)));
            Builder.Set(stone, ("FlyEffect", Particles("Stone Trail", stone.transform)), ("SpleshEffect", Particles("Stone Splash", stone.transform)));
        }

        static T Shell<T>(string name, AnimationCurve curve) where T : Shell
        {
            var go = Obj(name);
            var shell = Add<T>(go, ("moveCurveY", curve), ("audioTag", Tag(name)));
            Defaults(go);
            Engine.RegisterAsset(name, go);
            return shell;
        }

        static ParticleSystem Particles(string name, Transform parent)
        {
            var go = Obj(name, parent);
            var particles = Add<ParticleSystem>(go, ("m_PlayOnAwake", false), ("m_Duration", 1f), ("m_StartLifetime", 1f));
            var main = particles.main;
            main.loop = false;
            return particles;
        }

        // One pooled effect for each ObjectEffect (the Stop ids mark an effect's end and have none).
        static void EffectsOf()
        {
            Effects = Enum.GetValues(typeof(ObjectEffect)).Cast<ObjectEffect>()
                .Where(id => id != ObjectEffect.None && !id.ToString().EndsWith("Stop"))
                .Select(id => new EffectPool.IdEffect { Id = id, Effect = Effect(id), StartCount = 1 }).ToArray();
            var coin = Obj("FX_CoinUnitDeath");
            LocalEffects = new[] { new EffectPool.IdLocalEffect { id_effect = LocalEffect.FX_CoinUnitDeath, ps_effect = Particles("Coins", coin.transform), StartCount = 5 } };
        }

        static Effect Effect(ObjectEffect id)
        {
            var go = Obj(id + " Effect");
            Effect effect;
            if (id == ObjectEffect.Ressurection)
                effect = Add<SplitEffect>(go, ("UserEffect", Particle(id + " User", go.transform)), ("TargetEffect", Particle(id + " Target", go.transform)));
            else if (id == ObjectEffect.Tsunami) effect = Add<TsunamiEffects>(go, ("ParticleSystem", Particles("Wave", go.transform)), ("Speed", 20f));
            else effect = Add<ParticleEffect>(go, ("ParticleSystem", Particles(id.ToString(), go.transform)));
            Builder.Set(effect, ("audioTag", Tag(id.ToString())));
            Defaults(go);
            return effect;
        }

        static ParticleEffect Particle(string name, Transform parent)
        {
            var go = Obj(name, parent);
            return Add<ParticleEffect>(go, ("ParticleSystem", Particles(name, go.transform)));
        }

        // A free cell of the build grid: BuildPlace names it "x z" and finds it by a raycast on its tag. Its box
        // lies on the ground under the marker, which BuildPlace raises to 3.5.
        static void Marker()
        {
            var go = Obj("Build Marker");
            go.tag = "BuildGrid";
            BuildMarker = Add<BoxCollider>(go, ("m_Center", new Vector3(0, -3.5f, 0)), ("m_Size", new Vector3(2.4f, 0.2f, 2.4f)));
        }

        static void Frame()
        {
            var go = new GameObject("Frame Gold Select", typeof(RectTransform));
            Add<UnityEngine.UI.Image>(go).sprite = Builder.Art("Frame Gold Select");
            Engine.RegisterAsset("Frame Gold Select", go);
        }

        static string Tag(string tag)
        {
            Tags.Add(tag);
            return tag;
        }

        static void AudioSettingsOf()
        {
            Audio = ScriptableObject.CreateInstance<AudioSettings>();
            Audio.name = "AudioData";
            Audio.volume = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            Audio.AudioDatas = Tags.OrderBy(t => t).Select(t => new AudioData
            {
                name = t, useTag = t, order = (ushort)(t == "Step" ? 0 : 1), startVolume = 1f,
                clips = new[] { Placeholders.Clip(t) },
            }).ToList();
            Engine.RegisterAsset("AudioData", Audio);
        }
    }
}
