/*
 * Each test builds its own objects, drives them through the host's simulated frames and clock, and
 * destroys them in a finally block. This keeps later tests in the shared "game" collection from
 * seeing leftovers. Fighters are switched off before PlayerShorts is added, as in Unity, so no
 * Awake or Start runs on them. Only the fields set here, such as isAi and _selfProp, shape the
 * result.
 */
using PathologicalGames;
using UnityEngine;
using ValmeVia.Framework.PropertySet;
using Xunit;

// Rules the battle rests on: the combo ladder behind the damage multiplier, the launch of an AI throw, the pooled
// decorations (coins, grass, fire), and the render queue and path helpers.
[Collection("game")]
public class BattleRulesTests
{
    [Fact]
    public void TheComboLadderSetsTheDamageMultiplier()
    {
        var go = new GameObject("fighter");
        go.SetActive(false);
        var fighter = go.AddComponent<PlayerShorts>();
        fighter.isAi = true;
        fighter._selfProp = new SelfProperty();
        try
        {
            // A fresh fighter has had no hits and no resets, so its multiplier is the plain 1.
            Assert.Equal(1f, fighter.GetMultipleDmg());
            fighter.ResetCombo(true);
            // A reset from the fresh state drops the multiplier to 0.5, and the three further
            // resets show it does not fall below that.
            Assert.Equal(0.5f, fighter.GetMultipleDmg());
            fighter.ResetCombo(true);
            fighter.ResetCombo(true);
            fighter.ResetCombo(true);
            Assert.Equal(0.5f, fighter.GetMultipleDmg());

            // The climb records the multiplier after each of seven AddCombo calls, so climb[i] is
            // the value after hit i + 1.
            float[] climb = new float[7];
            for (int i = 0; i < climb.Length; i++)
            {
                fighter.AddCombo();
                climb[i] = fighter.GetMultipleDmg();
            }
            // Pre-combo hits stay plain, the next ones are goldilocks, then the ladder settles on double.
            Assert.Equal(new[] { 1f, 1f, 1f, 1.5f, 1.5f, 1.5f, 1.5f }, climb);
            // By the seventh hit the combo logic has switched on.
            Assert.True(fighter.GetPlayerComboLogic());
            fighter.AddCombo();
            // The eighth and ninth hits read 1, not the 1.5 of hits four to seven.
            Assert.Equal(1f, fighter.GetMultipleDmg());
            fighter.AddCombo();
            Assert.Equal(1f, fighter.GetMultipleDmg());
            fighter.ResetCombo(true);
            // A reset while the combo is on turns it off and restores 1. Compare the 0.5 a reset
            // gave the fresh fighter above.
            Assert.False(fighter.GetPlayerComboLogic());
            Assert.Equal(1f, fighter.GetMultipleDmg());
        }
        finally
        {
            Object.DestroyImmediate(go);
        }
    }

    [Fact]
    public void AnAiThrowLandsOnItsTargetOverTheArcItAskedFor()
    {
        var start = new Vector3(-9f, 2f, 0f);
        var end = new Vector3(11f, 0.5f, 0f);
        // The launch asks for an arc whose peak is 15 above the start, under the scene gravity. It
        // returns the velocity to launch with (power) and the flight time to the target (time).
        PowerTime launch = PhysicalTools.FindInitialVelocity(start, end, 15f, Physics.gravity, 0.11f);
        var go = new GameObject("knife");
        go.transform.position = start;
        var body = go.AddComponent<Rigidbody>();
        body.mass = 2f;
        // As WeaponKnife3D.StartMove launches it.
        body.AddForce(launch.power * body.mass, ForceMode.Impulse);
        // top keeps the highest y seen, t0 is the launch time, and before is the elapsed time at
        // the last frame still short of launch.time.
        float top = start.y, t0 = Time.time, before = 0f;
        Vector3 previous = start;
        try
        {
            // The callback stops on the first frame at or past launch.time and stores the frame
            // before it, giving the two samples that bracket the landing. It gives up after 10
            // seconds.
            Host.RunUntil(() =>
            {
                top = Mathf.Max(top, go.transform.position.y);
                if (Time.time - t0 >= launch.time) return true;
                previous = go.transform.position;
                before = Time.time - t0;
                return false;
            }, 10f);
            // Where the body was at launch.time, between the two frames around it.
            Vector3 landed = Vector3.Lerp(previous, go.transform.position, (launch.time - before) / (Time.time - t0 - before));
            Assert.True(Vector3.Distance(end, landed) < 0.01f, landed.ToString());
            // The peak is only sampled at frames and can fall between them, so the allowance below
            // the wanted height (0.05) is wider than above it (0.01).
            Assert.InRange(top, start.y + 15f - 0.05f, start.y + 15f + 0.01f);
        }
        finally
        {
            Object.DestroyImmediate(go);
        }
    }

    [Fact]
    public void ADecorationBackInThePoolIsDespawnedOnceAndACoinsOldTimerLeavesItsNextUseAlone()
    {
        var pool = new GameObject("Decorate").AddComponent<SpawnPool>();
        // The pool gets the three decoration prefabs the DecorateManager calls below spawn from.
        foreach (string name in new[] { "Coins", "Grass", "Fire" }) pool.prefabs.Add(Resources.Load<GameObject>("Prefabs/Decorate/" + name));
        // The wall only gives each Collision a collider to report.
        var wall = new GameObject("wall").AddComponent<Collider>();
        var go = new GameObject("fighter");
        go.SetActive(false);
        var fighter = go.AddComponent<PlayerShorts>();
        fighter._selfProp = new SelfProperty();
        try
        {
            // Two hits 0.2 s apart: the first one's timer sends the coin back, and the next burst takes it again.
            DecorateManager.BombCoin(Vector3.zero);
            DecorateCoin coin = pool.GetComponentInChildren<DecorateCoin>();
            Host.SendEvent(coin.gameObject, "OnCollisionEnter", new Collision(wall));
            Host.Advance(0.2f);
            Host.SendEvent(coin.gameObject, "OnCollisionEnter", new Collision(wall));
            Host.Advance(0.15f);
            // At 0.35 s after the first hit, its timer has sent the coin back to the pool.
            Assert.False(coin.gameObject.activeSelf);
            DecorateManager.BombCoin(Vector3.zero);
            Host.Advance(0.2f);
            // The burst took the coin again. At 0.55 s, the second hit's older timer has not
            // turned the new use off.
            Assert.True(coin.gameObject.activeSelf);
            // Respawning the coin left one handler on _DespawnAct, not one per use.
            Assert.Single(coin._DespawnAct.GetInvocationList());

            DecorateManager.GrassFly(Vector3.zero);
            DecorateGrass grass = pool.GetComponentInChildren<DecorateGrass>();
            // After 1.05 s the first grass is back in the pool, so the next GrassFly hands out the
            // same instance.
            Host.Advance(1.05f);
            DecorateManager.GrassFly(Vector3.zero);
            Assert.Same(grass, pool.GetComponentInChildren<DecorateGrass>());
            Assert.Single(grass._DespawnAct.GetInvocationList());

            DecorateFire fire = DecorateManager.BombFire(Vector3.zero, 5f, 10, fighter);
            // SetRecircle returns the fire to the pool, so the next BombFire reuses it with a
            // single despawn handler.
            fire.SetRecircle();
            Assert.Same(fire, DecorateManager.BombFire(Vector3.zero, 5f, 10, fighter));
            Assert.Single(fire._DespawnAct.GetInvocationList());
        }
        finally
        {
            Object.DestroyImmediate(pool.gameObject);
            Object.DestroyImmediate(wall.gameObject);
            Object.DestroyImmediate(go);
        }
    }

    [Fact]
    public void TheRenderQueueReachesItsChildrensMaterialsAndAPathIsBuiltUnderTheRootGiven()
    {
        var root = new GameObject("root");
        var child = new GameObject("child");
        child.transform.SetParent(root.transform);
        var renderer = child.AddComponent<MeshRenderer>();
        root.AddComponent<RenderQueue>()._renderQueue = 3100;
        try
        {
            // One frame lets RenderQueue apply its value to the child renderer's material.
            Host.Frame();
            Assert.Equal(3100, renderer.material.renderQueue);
            GameObject built = Ixberex.GameObjectHelper.FindGameObject(root, "built/leaf", true, false);
            // The path "built/leaf" did not exist under root, and its leaf ends up two levels
            // below root. This shows the missing levels are created under the root passed in.
            Assert.Same(root.transform, built.transform.parent.parent);
        }
        finally
        {
            Object.DestroyImmediate(root);
        }
    }
}
