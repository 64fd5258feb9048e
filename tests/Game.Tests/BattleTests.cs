using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The battle's rules through the game's own code: a monster's AI from the ai tables, the damage
    /// of a card's hit on a table monster, and routes around obstacles on the battle's grid.
    /// </summary>
    public class BattleTests : EngineTest
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static void LoadTables()
        {
            // The tables are plain data kept by the CommonData singleton; a second load would parse
            // them over the first.
            if (CommonData.Instance.AITable.Data.Count > 0) return;
            CommonData.Instance.LoadDataFromResource();
            CommonData.Instance.LoadDataFromCache();
        }

        // ---------------------------------------------------------------- AI

        /// <summary>
        /// A monster of 1000 HP with the AI ai_id, its attribute, controller and AI as
        /// CharacterMaker.InitMonster joins them (no animation or HUD). The battle controller's
        /// scene is not loaded, so the controller is handed to the AI instead of found by its tag.
        /// </summary>
        static NPCAI Monster(int ai_id, out CharacterAttribute attr)
        {
            LoadTables();
            GameObject mainObj = new GameObject("main");
            mainObj.SetActive(false);
            ABFMainController main = mainObj.AddComponent<ABFMainController>();

            GameObject mon = new GameObject("boss");
            attr = mon.AddComponent<CharacterAttribute>();
            attr.MaxHP = 1000;
            attr.HP = 1000;
            NPCController ctrl = mon.AddComponent<NPCController>();
            NPCAI ai = mon.AddComponent<NPCAI>();
            typeof(NPCAI).GetField("_pMainController", Private).SetValue(ai, main);
            typeof(NPCAI).GetField("_pNpcController", Private).SetValue(ai, ctrl);
            Assert.True(ai.Init(ai_id, false));
            return ai;
        }

        /// <summary>Lets the AI choose its next behaviour, as it does when its cooldown runs out.</summary>
        static int PickBehaviour(NPCAI ai)
        {
            typeof(NPCAI).GetMethod("_ChangeAIBehavior", Private).Invoke(ai, new object[] { false });
            AIBehaviorEntry chosen = (AIBehaviorEntry)typeof(NPCAI).GetField("_pCurrentBehavior", Private).GetValue(ai);
            return chosen == null ? 0 : chosen.m_iBehaviorID;
        }

        [Fact]
        public void BossPicksItsLowHpBehaviourOnlyAtOrBelowTheThreshold()
        {
            // AI 3 tries behaviour 5 (HP 50), then 2 (RANDOM 50), then 1 (no condition).
            CharacterAttribute attr;
            NPCAI ai = Monster(3, out attr);

            attr.HP = 510;
            List<int> picked = new List<int>();
            for (int i = 0; i < 40; i++)
            {
                int id = PickBehaviour(ai);
                if (!picked.Contains(id)) picked.Add(id);
            }
            picked.Sort();
            Assert.Equal(new int[] { 1, 2 }, picked.ToArray());

            attr.HP = 500;
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(5, PickBehaviour(ai));
            }
        }

        [Fact]
        public void BossAttackStateTurnsOnOnceAtItsHpAndOffWhenHealed()
        {
            // AI 3's state 1: HP 50 or less multiplies the attack by 1500/1000.
            CharacterAttribute attr;
            NPCAI ai = Monster(3, out attr);
            NPCController ctrl = ai.GetComponent<NPCController>();
            ai.SetPause(true);

            attr.HP = 510;
            Run(0.1f);
            Assert.Equal(1f, ctrl.AtkBuff, 4);

            attr.HP = 450;
            Run(0.5f);
            Assert.Equal(1.5f, ctrl.AtkBuff, 4);

            attr.HP = 900;
            Run(0.1f);
            Assert.Equal(1f, ctrl.AtkBuff, 4);
        }

        // ---------------------------------------------------------------- damage

        /// <summary>The fighter of a lone card at the given level, as CharacterMaker.InitPC sets it up.</summary>
        static CharacterAttribute CardFighter(int card_id, int level)
        {
            LoadTables();
            Game.Card card = MainUIGeneral.GenerateDefaultCard(card_id);
            card.Level = level;
            BattleInputData battle = new BattleInputData();
            battle.Characters = new Game.Card[Game.Common.MaxGeneralCardNum + 1];
            battle.Characters[0] = card;
            battle.Equipments = new Game.Card[4];

            GameObject pc = new GameObject("pc");
            CharacterAttribute attr = pc.AddComponent<CharacterAttribute>();
            CharacterMaker maker = pc.AddComponent<CharacterMaker>();
            typeof(CharacterMaker).GetMethod("_SetCharacterAttribute", Private).Invoke(maker, new object[] { attr, battle, 0 });
            return attr;
        }

        /// <summary>A MonsterTable monster at rate 1, as CharacterMaker.InitMonster sets it up.</summary>
        static CharacterAttribute TableMonster(int monster_id)
        {
            LoadTables();
            GameObject mon = new GameObject("monster");
            CharacterAttribute attr = mon.AddComponent<CharacterAttribute>();
            CharacterMaker maker = mon.AddComponent<CharacterMaker>();
            typeof(CharacterMaker).GetMethod("_SetMonsterAttribute", Private).Invoke(maker,
                new object[] { attr, CommonData.Instance.MonsterTable.Data[monster_id], 0, 1f, 0 });
            return attr;
        }

        [Fact]
        public void CardHitsATableMonsterForItsAttackLessTheMonstersDefence()
        {
            // Card 1001 (camp 2, physical) against the soldier, monster 1 (camp 3): a hit across
            // camps by non-Han fighters takes 1.3, and a non-Han attacker on another camp 1.1.
            CharacterAttribute pc = CardFighter(1001, 10);
            CharacterAttribute soldier = TableMonster(1);

            int hit = FightingFomula.ComputerDamage(pc, soldier, 1f, false, 1f);
            Assert.Equal((int)(((int)(pc.Atk * 1.3f) - soldier.Def) * 1.1f), hit);
            Assert.True(FightingFomula.ComputerDamage(CardFighter(1001, 1), soldier, 1f, false, 1f) < hit);

            soldier.Def += 100;
            int harder = FightingFomula.ComputerDamage(pc, soldier, 1f, false, 1f);
            Assert.InRange(hit - harder, 109, 111);

            // A defence-up state doubles the defence the hit loses.
            soldier.gameObject.AddComponent<NPCController>().UpdateDefBuff(2f);
            Assert.InRange(harder - FightingFomula.ComputerDamage(pc, soldier, 1f, false, 1f), 120, 122);
        }

        [Fact]
        public void HitsBelowDefenceDealOneAndShieldsCutOrBlockThem()
        {
            CharacterAttribute pc = CardFighter(1001, 10);
            CharacterAttribute soldier = TableMonster(1);
            Assert.True(soldier.Atk < pc.Def);
            Assert.Equal(1, FightingFomula.ComputerDamageFromNPC(soldier, pc, 1f, 1f));

            // AI state 2: a shield against physical hits of 30% of the HP that blocks 50%.
            int hit = FightingFomula.ComputerDamage(pc, soldier, 1f, false, 1f);
            AIStateEntry state = CommonData.Instance.AIStateTable.Data[2];
            soldier.AddShield(Shield.Type.ImmunePhysics, state.m_iParam, state._iParam[1], state.m_iStateID);
            float rate = FightingFomula.GetShieldRate(pc, soldier, false);
            Assert.Equal(0.5f, rate, 4);
            Assert.InRange(FightingFomula.ComputerDamage(pc, soldier, 1f, false, rate), hit / 2 - 1, hit / 2 + 1);

            CharacterAttribute guarded = TableMonster(1);
            guarded.AddShield(Shield.Type.ImmuneBoth, 0, 0, 0);
            Assert.Equal(0, FightingFomula.ComputerDamage(pc, guarded, 1f, false, FightingFomula.GetShieldRate(pc, guarded, false)));
        }

        // ---------------------------------------------------------------- routes

        static void Box(string name, Vector3 position, Vector3 size, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
        }

        /// <summary>
        /// The battle field from x and z -3 to 3 between its four trigger cubes, its "Collider"
        /// boxes and the scene's PathFinder, which scans it at its start.
        /// </summary>
        static PathFindMachine Field(params Vector3[] wall)
        {
            Box("Trigger Cube Right", new Vector3(-2.5f, 0f, 0f), Vector3.one, null);
            Box("Trigger Cube Left", new Vector3(2.5f, 0f, 0f), Vector3.one, null);
            Box("Trigger Cube Top", new Vector3(0f, 0f, -2.5f), Vector3.one, null);
            Box("Trigger Cube Bottom", new Vector3(0f, 0f, 2.5f), Vector3.one, null);
            Transform colliders = new GameObject("Collider").transform;
            for (int i = 0; i < wall.Length; i += 2)
            {
                Box("Wall", wall[i], wall[i + 1], colliders);
            }

            GameObject finderObj = new GameObject("PathFinder");
            finderObj.tag = "PathFinder";
            PathFinder finder = finderObj.AddComponent<PathFinder>();
            finder.m_strScanObjName = new string[0];
            finder.m_strCameraName = "Main Camera";
            Run(0.04f);

            // As NPCAI gets its machine from the PathFinder-tagged object.
            PathFindMachine machine = new PathFindMachine();
            GameObject.FindGameObjectWithTag("PathFinder").GetComponent<PathFinder>().InitPathFindMachine(machine);
            return machine;
        }

        /// <summary>Asks for a route, resuming the search while it stops at its expansion cap.</summary>
        static PathFindState Route(PathFindMachine machine, Vector3 st, Vector3 ed)
        {
            PathFindState state = machine.FindPath(st, ed);
            for (int i = 0; i < 500 && state == PathFindState.ExpandTooMuch; i++)
            {
                state = machine.FindPath(st, ed);
            }
            return state;
        }

        /// <summary>Whether any point of the route, every 0.01 along its legs, is on a blocked cell.</summary>
        static bool CrossesObstacle(List<Vector3> route)
        {
            PathFinder finder = GameObject.FindGameObjectWithTag("PathFinder").GetComponent<PathFinder>();
            for (int i = 0; i + 1 < route.Count; i++)
            {
                float length = Vector3.Distance(route[i], route[i + 1]);
                for (float d = 0f; d <= length; d += 0.01f)
                {
                    if (finder.CheckObstacle(Vector3.Lerp(route[i], route[i + 1], d / length))) return true;
                }
            }
            return false;
        }

        [Fact]
        public void RouteGoesAroundAWallThroughItsGapOnFreeCells()
        {
            // A wall along x = 0 from z = -3 to 2.5 leaves a gap from 2.5 to 3.
            PathFindMachine machine = Field(new Vector3(0f, 0f, -0.5f), new Vector3(0.4f, 2f, 6f));
            Vector3 st = new Vector3(-1.5f, 0f, -1.5f);
            Vector3 ed = new Vector3(1.5f, 0f, -1.5f);
            PathFinder finder = GameObject.FindGameObjectWithTag("PathFinder").GetComponent<PathFinder>();
            Assert.True(finder.CheckObstacle(new Vector3(0f, 0f, -1.5f)));

            Assert.Equal(PathFindState.OK, Route(machine, st, ed));
            List<Vector3> route = machine.m_ResList;
            Assert.True(route.Count > 2);
            Assert.Equal(st, route[0]);
            Assert.True(Vector3.Distance(ed, route[route.Count - 1]) < 0.15f);
            Assert.False(CrossesObstacle(route));
            float deepest = -9f;
            foreach (Vector3 p in route) deepest = Mathf.Max(deepest, p.z);
            Assert.True(deepest > 2.5f);

            // A goal inside the wall is moved to the nearest free cell.
            Assert.Equal(PathFindState.OK, Route(machine, st, new Vector3(0f, 0f, -1f)));
            Vector3 end = machine.m_ResList[machine.m_ResList.Count - 1];
            Assert.False(CrossesObstacle(machine.m_ResList));
            Assert.False(finder.CheckObstacle(end));
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -1f), end) < 0.4f);
        }

        [Fact]
        public void NoRouteLeadsPastAWallAcrossTheFieldNorOffIt()
        {
            PathFindMachine machine = Field(new Vector3(0f, 0f, 0f), new Vector3(0.4f, 2f, 8f));
            Vector3 st = new Vector3(-1.5f, 0f, -1.5f);

            Assert.Equal(PathFindState.PathNotExist, Route(machine, st, new Vector3(1.5f, 0f, -1.5f)));
            Assert.Equal(PathFindState.NotInBound, Route(machine, st, new Vector3(9f, 0f, 0f)));
            Assert.Equal(PathFindState.OK, Route(machine, st, new Vector3(-1.5f, 0f, 1.5f)));
        }
    }
}
