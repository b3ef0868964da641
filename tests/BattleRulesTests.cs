using UnityEngine;
using ValmeVia.Framework.PropertySet;
using Xunit;

// Rules the battle rests on: the combo ladder behind the damage multiplier, and the launch of an AI throw.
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
            Assert.Equal(1f, fighter.GetMultipleDmg());
            fighter.ResetCombo(true);
            Assert.Equal(0.5f, fighter.GetMultipleDmg());
            fighter.ResetCombo(true);
            fighter.ResetCombo(true);
            fighter.ResetCombo(true);
            Assert.Equal(0.5f, fighter.GetMultipleDmg());

            float[] climb = new float[7];
            for (int i = 0; i < climb.Length; i++)
            {
                fighter.AddCombo();
                climb[i] = fighter.GetMultipleDmg();
            }
            // Pre-combo hits stay plain, the next ones are goldilocks, then the ladder settles on double.
            Assert.Equal(new[] { 1f, 1f, 1f, 1.5f, 1.5f, 1.5f, 1.5f }, climb);
            Assert.True(fighter.GetPlayerComboLogic());
            fighter.AddCombo();
            Assert.Equal(1f, fighter.GetMultipleDmg());
            fighter.AddCombo();
            Assert.Equal(1f, fighter.GetMultipleDmg());
            fighter.ResetCombo(true);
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
        PowerTime launch = PhysicalTools.FindInitialVelocity(start, end, 15f, Physics.gravity, 0.11f);
        var go = new GameObject("knife");
        go.transform.position = start;
        var body = go.AddComponent<Rigidbody>();
        body.mass = 2f;
        // As WeaponKnife3D.StartMove launches it.
        body.AddForce(launch.power * body.mass, ForceMode.Impulse);
        float top = start.y, t0 = Time.time, before = 0f;
        Vector3 previous = start;
        try
        {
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
            Assert.InRange(top, start.y + 15f - 0.05f, start.y + 15f + 0.01f);
        }
        finally
        {
            Object.DestroyImmediate(go);
        }
    }
}
