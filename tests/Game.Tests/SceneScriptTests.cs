/*
 * Checks scene scripts by building, in code, the objects a scene or prefab would hold, attaching
 * behaviour-tree tasks with `SetTasks`, and driving frames through `FrameDriver` (`Step`,
 * `RunFor`, `RunUntil`) before reading the tree status and object state. Most tests begin from
 * `GameHost.Reset`, or from a started battle for the wave tasks, so leftover objects and time do
 * not carry over between tests. The colour, heap and path tests need no frames: they call `Hct`,
 * `Heap` and the game's `AStar` directly. `AStar` is reached by reflection through `FindPath`, on
 * `PathNode` lists whose links are indices into that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EVLARO.HCT;
using PelneVik;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle;
using Xunit;
using PathNode = PolyNav2D.PathNode;

namespace Game.Tests
{
    /// <summary>
    /// The scripts that scenes and prefabs attach (behaviour-tree tasks, behaviours) on the objects
    /// a scene would give them, and the HCT colour model.
    /// </summary>
    public class SceneScriptTests
    {
        [Fact]
        public void TreeWaitsThenPlacesAndWalksItsObject()
        {
            GameHost.Reset();
            // A battle world with no scene yet (the game's own no-data Create), running unpaused.
            var world = new BattleWorld();
            world.Create();
            world.GamePause = false;
            var target = new GameObject("Target");
            target.transform.position = new Vector3(3, 4, 0);
            var guide = new GameObject("Guide");
            guide.AddComponent<PolyNavAgent>();
            var tree = guide.AddComponent<BehaviorTree>();
            var seek = new BehaviorDesigner.Runtime.Tasks.Movement.Seek { targetPosition = new Vector3(3, 8, 0) };
            // The three tasks run in order: wait 0.5 s, jump to the target at (3, 4), then seek
            // (3, 8). So the guide stays at the origin for the first half second and only then
            // starts to move.
            tree.SetTasks(new MyWait { WaitTime = 0.5f }, new SetPos { TargetPos = target.transform }, seek);

            FrameDriver.RunFor(0.25f);
            Assert.Equal(TaskStatus.Running, tree.ExecutionStatus);
            Assert.Equal(Vector3.zero, guide.transform.position);
            // `Time.time` is checked right after the first move, which confirms the jump came only
            // after the wait had run out.
            Assert.True(FrameDriver.RunUntil(() => guide.transform.position != Vector3.zero, 1));
            Assert.True(Time.time > 0.5f);
            Assert.Equal(TaskStatus.Running, tree.ExecutionStatus);
            // The jump lands on y = 4, and Seek may already have taken a step towards y = 8 in the
            // same frames, so a little over 4 is accepted.
            Assert.InRange(guide.transform.position.y, 4, 4.5f);
            Assert.True(FrameDriver.RunUntil(() => tree.ExecutionStatus != TaskStatus.Running, 2));
            Assert.Equal(TaskStatus.Success, tree.ExecutionStatus);
            // The last argument is a precision of three decimal places: the seek keeps x at the
            // target's 3 and only closes in on y.
            Assert.Equal(3, guide.transform.position.x, 3);
            Assert.InRange(guide.transform.position.y, 7.8f, 8);
        }

        [Fact]
        public void WaveTasksFollowTheBattlesWavesAndCancelTheHeroEvent()
        {
            var world = BattleTests.StartBattle();
            var builder = world.Part<SoldierBuilderManager>();
            var turn = new SharedInt();
            var tree = new GameObject("Guide").AddComponent<BehaviorTree>();
            // The `SharedInt` is the only link between `SaveTurn`, which writes the wave just
            // sent, and `TDTurnStart`, which reads it. Until the first wave is called, the tree
            // waits in Running with the value still 0.
            tree.SetTasks(new TDStart { RoadId = 0 }, new SaveTurn { RoadId = turn }, new TDEnd { RoadId = 2 }, new TDTurnStart { RoadId = turn, RoadAdd = 0 });
            FrameDriver.RunFor(0.2f);
            Assert.Equal((TaskStatus.Running, 0), (tree.ExecutionStatus, turn.Value));

            // Level 1001: wave 1 sends 3 soldiers 2 s apart, wave 2 sends 4; each is called as its button does.
            Time.timeScale = 4;
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            Assert.True(FrameDriver.RunUntil(() => turn.Value == 1, 1), "SaveTurn did not store wave 1");
            // Wave 1 sent: TDEnd sees wave 2 next; TDTurnStart waits for a wave past the stored one.
            Assert.True(FrameDriver.RunUntil(() => builder.CanDispatch, 3), "wave 2 could not be called");
            // One more frame after `CanDispatch` lets the tree see the state. All three soldiers
            // of wave 1 are made, and the tree still waits because no wave has passed turn 1 yet.
            FrameDriver.Step();
            Assert.Equal((TaskStatus.Running, 1, 3), (tree.ExecutionStatus, builder.CurrentTurn, builder.SoldierCreateIdx));
            // Real speed again, so wave 2's second soldier (2 s later) cannot come before the check.
            Time.timeScale = 1;
            world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, Vector3.zero);
            Assert.True(FrameDriver.RunUntil(() => tree.ExecutionStatus != TaskStatus.Running, 1), "TDTurnStart never saw wave 2");
            // `SoldierCreateIdx` counts on from wave 1. Its 3 soldiers plus wave 2's first make 4,
            // which the real-speed clock keeps from reaching 5 before this check.
            Assert.Equal((TaskStatus.Success, 2, 4), (tree.ExecutionStatus, builder.CurrentTurn, builder.SoldierCreateIdx));

            // Wave 2 is past the event's wave 1 and no hero reached it: the event is called off.
            var attack = new GameObject("HeBoAttack").AddComponent<HeBoAttack>();
            var back = new GameObject("PosReturn");
            // The return point starts inactive, so its being active afterwards shows that the
            // cancelling task switched it on.
            back.SetActive(false);
            var cancel = new GameObject("HeBo").AddComponent<BehaviorTree>();
            cancel.SetTasks(new HeBoTurn { RoadId = 1, heBoAttack = attack, PosReturn = back });
            FrameDriver.Step();
            Assert.Equal(TaskStatus.Failure, cancel.ExecutionStatus);
            Assert.True(attack.End && !attack.gameObject.activeSelf && back.activeSelf);
        }

        [Fact]
        public void ClickMarkerFindsTheTargetThroughItsTrigger()
        {
            GameHost.Reset();
            // What the marker prefab holds: a small trigger body.
            var prefab = Addressables.LoadAssetAsync<GameObject>("Worlds/Battle/PointObj").WaitForCompletion();
            // The collider and body are put on the loaded asset itself before the task runs. The
            // marker the task places under the guide, the single child awaited below, therefore
            // carries them.
            prefab.AddComponent<CircleCollider2D>().radius = 0.2f;
            prefab.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            prefab.GetComponent<CircleCollider2D>().isTrigger = true;
            var screen = new Vector3(700, 500, 0);
            var egg = new GameObject("Egg");
            // The egg sits at the world point the main camera maps screen (700, 500) to, so the
            // mouse press at that screen point lands on it.
            egg.transform.position = Camera.main.ScreenToWorldPoint(screen);
            egg.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            var tree = new GameObject("Guide").AddComponent<BehaviorTree>();
            tree.SetTasks(new PointGO { targetName = "Egg" });
            Assert.True(FrameDriver.RunUntil(() => tree.transform.childCount == 1, 1));

            FrameDriver.SetMouse(screen);
            // The button is held down for exactly one frame and then released, which makes a
            // single click.
            FrameDriver.MouseButton(0, true);
            FrameDriver.Step();
            FrameDriver.MouseButton(0, false);
            Assert.True(FrameDriver.RunUntil(() => tree.ExecutionStatus != TaskStatus.Running, 1));
            Assert.Equal(TaskStatus.Success, tree.ExecutionStatus);
            // On success the marker is hidden, not removed: the guide still has it as child 0.
            Assert.False(tree.transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void TapTaskSucceedsAtItsTapsAndCountsAfreshWhenRunAgain()
        {
            GameHost.Reset();
            var sheep = new GameObject("Sheep");
            var tap = new MyCanPoint { TouchMax = 2, waitDuration = 10 };
            var tree = sheep.AddComponent<BehaviorTree>();
            tree.SetTasks(tap);
            // The test never adds a `Button`, so the one fetched next is the one present on the
            // object after the task's first frame.
            FrameDriver.Step();
            var button = sheep.GetComponent<UnityEngine.UI.Button>();
            button.onClick.Invoke();
            FrameDriver.Step();
            Assert.Equal(TaskStatus.Running, tree.ExecutionStatus);
            button.onClick.Invoke();
            FrameDriver.Step();
            // The second tap reaches `TouchMax` of 2. The task then succeeds and leaves the button
            // disabled.
            Assert.Equal((TaskStatus.Success, false), (tree.ExecutionStatus, button.enabled));

            // The tree runs the task again: it waits for two new taps on a usable button.
            tree.SetTasks(tap);
            FrameDriver.Step();
            Assert.Equal((TaskStatus.Running, true), (tree.ExecutionStatus, button.enabled));
        }

        [Fact]
        public void SeeTaskStoresTheTargetInViewNotOneBehind()
        {
            GameHost.Reset();
            var behind = new GameObject("Behind");
            // A new `GameObject` at the origin faces +Z, so the object at z = +3 is ahead of the
            // guard and the one at z = -3 is behind it. The one behind is listed first, so taking
            // the first target would fail.
            behind.transform.position = new Vector3(0, 0, -3);
            var ahead = new GameObject("Ahead");
            ahead.transform.position = new Vector3(0, 0, 3);
            var see = new MyCanSeeObject { targets = new[] { behind.transform, ahead.transform }, target = new SharedTransform() };
            var tree = new GameObject("Guard").AddComponent<BehaviorTree>();
            tree.SetTasks(see);
            FrameDriver.Step();
            Assert.Equal((TaskStatus.Success, ahead.transform), (tree.ExecutionStatus, see.target.Value));
        }

        [Fact]
        public void RoadManagerShowsArrowsAlongTheSoldiersRoute()
        {
            GameHost.Reset();
            var terrain = new GameObject("terrain");
            terrain.transform.position = new Vector3(100, 50, 0);
            // The terrain is at (100, 50) and the manager is offset (20, 10) under it. The anchors
            // below are set in world space, so the route is the straight 100-long segment from
            // (100, 150) to (200, 150), whatever the parents' offsets are.
            var manager = Child(terrain, "OffensivePathTips", new Vector3(20, 10, 0)).AddComponent<SoldierRoadManager>();
            manager.gameObject.AddComponent<BattleRenderHeight>();
            manager.ArrowPanel = Child(manager.gameObject, "ArrowPanel", Vector3.zero).transform;
            var route = Child(manager.gameObject, "path0_1", Vector3.zero);
            var tip = route.AddComponent<CurvyPathTip>();
            tip.RoadId = 1;
            tip.Lines = new List<int> { 3, 4 };
            tip.terrain = RenderType.陆地单位;
            tip.curvyPath = route.AddComponent<CurvyPath>();
            Anchor(route, new Vector3(100, 150, 0));
            Anchor(route, new Vector3(200, 150, 0));
            // One frame lets the added components run their start before the manager is asked for
            // arrows.
            FrameDriver.Step();

            manager.ShowArrow(4);
            FrameDriver.RunFor(0.1f);
            Assert.Equal(1, manager.GetTanMaRoad(4));
            Assert.Equal(RenderType.陆地单位, manager.GetComponent<BattleRenderHeight>().RenderType);
            // 100 long at one arrow per 40: arrows at 0, 40 and 80, moving on at 100 per second.
            Assert.Equal(3, manager.ArrowPanel.childCount);
            Assert.Equal(20, manager.AddValue);
            foreach (Transform arrow in manager.ArrowPanel)
            {
                Assert.Equal(150, arrow.position.y, 3);
                Assert.InRange(arrow.position.x, 100, 200);
            }
            float first = manager.ArrowPanel.GetChild(0).position.x;
            // The first arrow, laid at the route's start (x = 100), has already moved on along it
            // within the tenth of a second that was run.
            Assert.InRange(first, 101, 120);
            manager.CloseArrow();
            Assert.False(manager.ArrowPanel.gameObject.activeSelf);
        }

        [Fact]
        public void AStarGoesRoundTheHoleOfTheMapGivenByCustomMapProvider()
        {
            GameHost.Reset();
            var map = new GameObject("PolyNav").AddComponent<PolyNav2D>();
            new GameObject("MapProvider").AddComponent<CustomMapProvider>();
            // Start, end and the four outer corners of the hole, linked where the map lets a walker pass.
            var nodes = new List<PathNode>
            {
                new PathNode(new Vector2(-8, 1)), new PathNode(new Vector2(8, 1)),
                new PathNode(new Vector2(-6, -6)), new PathNode(new Vector2(6, -6)),
                new PathNode(new Vector2(6, 6)), new PathNode(new Vector2(-6, 6)),
            };
            // Every ordered pair is tested on its own. A link is added from i to j only, and the
            // reverse link comes when the loop reaches j.
            for (int i = 0; i < nodes.Count; i++)
            {
                for (int j = 0; j < nodes.Count; j++)
                {
                    if (i != j && Walkable(map, nodes[i].pos, nodes[j].pos))
                    {
                        nodes[i].links.Add(j);
                    }
                }
            }

            Vector2[] path = FindPath(nodes[0], nodes[1], nodes);
            Assert.Equal(new[] { nodes[0].pos, nodes[5].pos, nodes[4].pos, nodes[1].pos }, path);
        }

        [Fact]
        public void HctColourRoundTrip()
        {
            // `unchecked` is needed because these hex literals are above `int.MaxValue`. Black and
            // white are included as the two ends of tone.
            foreach (int argb in new[] { unchecked((int)0xFFFF0000), unchecked((int)0xFF3366CC), unchecked((int)0xFF0A7F2E), unchecked((int)0xFFF5DEB3), unchecked((int)0xFF000000), unchecked((int)0xFFFFFFFF) })
            {
                var hct = new Hct(argb);
                // Converting to hue, chroma and tone and back must give the very same ARGB
                // integer, not just a near colour.
                Assert.Equal(argb, new Hct(hct.Hue, hct.Chroma, hct.Tone).Argb);
            }
        }

        [Fact]
        public void HctFollowsCam16AndLstar()
        {
            // Published CAM16/L* values of sRGB red and blue.
            var red = new Hct(unchecked((int)0xFFFF0000));
            Assert.Equal(27.41, red.Hue, 1);
            Assert.Equal(113.36, red.Chroma, 1);
            Assert.Equal(53.24, red.Tone, 1);
            var blue = new Hct(unchecked((int)0xFF0000FF));
            Assert.Equal(282.79, blue.Hue, 1);
            Assert.Equal(87.23, blue.Chroma, 1);
            Assert.Equal(32.30, blue.Tone, 1);
            // A chroma no sRGB colour has at that hue and tone: the most colourful one that exists.
            var vivid = new Hct(120, 200, 60);
            Assert.Equal(60, vivid.Tone, 0);
            Assert.Equal(120, vivid.Hue, 0);
            Assert.InRange(vivid.Chroma, 40, 200);
            // Asking for 5 more chroma gains at most 0.5, which shows that `vivid` already sits at
            // the largest chroma available at that hue and tone.
            Assert.True(new Hct(120, vivid.Chroma + 5, 60).Chroma <= vivid.Chroma + 0.5);
        }

        [Fact]
        public void HeapGivesTheCheapestNodeFirst()
        {
            // The fixed seed makes the 50 costs repeatable. `Next(0, 20)` gives 0 to 19, so many
            // nodes tie.
            var rnd = new System.Random(7);
            var heap = new Heap<PathNode>(50);
            var nodes = new List<PathNode>();
            for (int i = 0; i < 50; i++)
            {
                var node = new PathNode(Vector2.zero) { gCost = rnd.Next(0, 20), hCost = rnd.Next(0, 20) };
                nodes.Add(node);
                heap.Add(node);
            }
            var order = new List<PathNode>();
            while (heap.Count > 0)
            {
                order.Add(heap.RemoveFirst());
            }
            // Only the (`fCost`, `hCost`) pairs are compared, because nodes that tie on both may
            // leave the heap in any order.
            Assert.Equal(nodes.OrderBy(n => n.fCost).ThenBy(n => n.hCost).Select(n => (n.fCost, n.hCost)), order.Select(n => (n.fCost, n.hCost)));
        }

        [Fact]
        public void AStarTakesTheShorterWayWhenAnOpenNodeGetsCheaper()
        {
            // Node 3 is opened from 0 at a high cost and reached more cheaply later through 1 and 4;
            // the shortest way to 6 is 0-1-4-2-6 (12.89), not 0-3-2-6 (13.71).
            var pos = new[] { (0, 5), (0, 2), (6, 7), (6, 2), (4, 6), (5, 2), (8, 7) };
            // Links are one-way as listed, and node 6 is reached only from 2. Node 2 costs 6.71 +
            // 5 = 11.71 by way of 0-3 but 3 + 5.66 + 2.24 = 10.89 by way of 0-1-4, so the search
            // must replace its first cost.
            var links = new[] { new[] { 1, 3, 5 }, new[] { 0, 3, 4, 5 }, new[] { 3, 4, 6 }, new[] { 0, 1, 2, 4 }, new[] { 1, 2, 3, 5 }, new[] { 0, 1, 4 }, new[] { 2 } };
            var nodes = pos.Select(p => new PathNode(new Vector2(p.Item1, p.Item2))).ToList();
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].links.AddRange(links[i]);
            }

            Vector2[] path = FindPath(nodes[0], nodes[6], nodes);
            Assert.Equal(new[] { 0, 1, 4, 2, 6 }.Select(i => nodes[i].pos), path);
        }

        /// <summary>The game's A* (an internal class of the game) on these nodes.</summary>
        private static Vector2[] FindPath(PathNode start, PathNode end, List<PathNode> nodes)
        {
            Vector2[] path = null;
            // `AStar` is found in the assembly that holds `Heap<>`, and the static method is
            // invoked with a null target. The path is read as soon as `Invoke` returns, so only a
            // callback made during the call is seen; otherwise null comes back.
            typeof(Heap<>).Assembly.GetType("AStar").GetMethod("CalculatePath").Invoke(null, new object[] { start, end, nodes, new Action<Vector2[]>(p => path = p) });
            return path;
        }

        /// <summary>True when every point of the segment is walkable on the map.</summary>
        private static bool Walkable(PolyNav2D map, Vector2 a, Vector2 b)
        {
            // The segment is sampled at 101 evenly spaced points, ends included; any sample off
            // the map rejects the link.
            for (int s = 0; s <= 100; s++)
            {
                if (!map.PointIsValid(Vector2.Lerp(a, b, s / 100f)))
                {
                    return false;
                }
            }
            return true;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            var go = new GameObject(name);
            // With `worldPositionStays` false the parent's offset is not undone, and the local
            // position set next is taken relative to the parent.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A route anchor at this world position, its handles on it (a straight segment).</summary>
        private static void Anchor(GameObject route, Vector3 position)
        {
            var go = new GameObject("Anchor");
            go.transform.SetParent(route.transform, false);
            // Unlike `Child`, this sets the world position, so an anchor lands where the test says
            // whatever the route's parents are offset by.
            go.transform.position = position;
            go.AddComponent<CurvyItem>();
        }
    }
}
