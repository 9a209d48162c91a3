/*
 * Drives the BasicAI, TopDown_AI and CharacterSight components frame by frame through Host and
 * checks velocities, facing, Animator parameters, health, debug rays and log output. Collisions
 * and triggers are faked with SendMessage and hand-built Collision2D values, so no physics step is
 * needed to hit a wall or a weapon. The helpers fill each NPC's fields while its GameObject is
 * inactive, then activate it, so start-up callbacks run with those values already set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CharacterTests : EngineTest
{
    /// <summary>
    /// Builds a collision with a single contact point. It reuses the other object's Collider2D or
    /// adds a BoxCollider2D, so passing the same GameObject twice yields the same collider.
    /// otherCollider stays null unless given; the damage test uses it as the collider on this
    /// character that was struck.
    /// </summary>
    static Collision2D Contact(GameObject other, Vector2 normal, Vector2 relativeVelocity = default, Collider2D otherCollider = null) =>
        new Collision2D
        {
            collider = other.GetComponent<Collider2D>() ?? other.AddComponent<BoxCollider2D>(),
            relativeVelocity = relativeVelocity,
            contacts = new[] { new ContactPoint2D { normal = normal, otherCollider = otherCollider } },
        };

    /// <summary>
    /// The tests later read Rigidbody2D and Animator from this object without adding them here.
    /// </summary>
    static BasicAI Npc(BasicAI.MovementType movement)
    {
        GameObject go = new GameObject("npc");
        go.SetActive(false);
        BasicAI ai = go.AddComponent<BasicAI>();
        ai.movement = movement;
        // A small energy budget: with these values the roam test expects the "IM TIRED" log within
        // 500 frames.
        ai.movementParameters = new BasicAI.MovementParameters { maxEnergy = 8, restTime = 1 };
        // Starts with no patrol points, and a fixed 0.2 s stop range so every stop lasts the same
        // time.
        ai.patrolParameters = new BasicAI.PatrolParameters { patrolPoints = new Transform[0], stopTimeRange = new Vector2(0.2f, 0.2f) };
        ai.decisionTime = 0.1f;
        go.SetActive(true);
        return ai;
    }

    /// <summary>
    /// Every frame the horizontal speed must be exactly -4, 0 or 4. The sign of the scale must
    /// match any nonzero direction, and the Animator "Speed" float must equal the absolute speed.
    /// </summary>
    [Fact]
    public void BasicAIRoamsOnItsDecisionsFacesItsWayAndRestsWhenTired()
    {
        BasicAI ai = Npc(BasicAI.MovementType.Roam);
        Rigidbody2D body = ai.GetComponent<Rigidbody2D>();
        float lastChange = -1, previous = 0;
        int moves = 0;
        for (int i = 0; i < 500; i++)
        {
            Host.Frame();
            float vx = body.velocity.x;
            Assert.Contains(vx, new[] { -4f, 0f, 4f });
            if (vx != 0) Assert.Equal(Math.Sign(vx), Math.Sign(ai.transform.localScale.x));
            // A speed change counts as a decision. Two changes closer together than decisionTime
            // fail the check, with a 0.001 s margin for float timing, except the first change,
            // when lastChange is still -1.
            if (vx != previous)
            {
                Assert.True(Time.time - lastChange >= 0.099f || lastChange < 0);
                lastChange = Time.time;
                // Only changes into motion count, so three or more show that new moves were picked
                // repeatedly.
                if (vx != 0) moves++;
            }
            previous = vx;
            Assert.Equal(Mathf.Abs(vx), ai.GetComponent<Animator>().GetFloat("Speed"));
        }
        Assert.True(moves >= 3);
        Assert.True(Logged("IM TIRED"));
    }

    [Fact]
    public void BasicAITurnsOnSideContactsOnlyAndShowsSpritesInsideTheCamera()
    {
        BasicAI ai = Npc(BasicAI.MovementType.Roam);
        // Tiring and new decisions are turned off, so only the contacts below can change
        // direction.
        ai.movementParameters.canGetTired = false;
        ai.decisionTime = 100;
        SpriteRenderer sprite = new GameObject("sprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sprite.transform.SetParent(ai.transform);
        GameObject wall = new GameObject("wall");
        Host.Run(0.2f);

        // Side contacts are told apart from floor contacts by the normal. (-1, 0.2) must leave the
        // NPC moving left at -4, (0.2, 1) must change nothing, and (1, 0) must send it right at 4.
        ai.SendMessage("OnCollisionEnter2D", Contact(wall, new Vector2(-1, 0.2f)));
        Host.Frame();
        Assert.Equal(-4, ai.GetComponent<Rigidbody2D>().velocity.x);
        ai.SendMessage("OnCollisionEnter2D", Contact(wall, new Vector2(0.2f, 1)));
        Host.Frame();
        Assert.Equal(-4, ai.GetComponent<Rigidbody2D>().velocity.x);
        ai.SendMessage("OnCollisionEnter2D", Contact(wall, new Vector2(1, 0)));
        Host.Frame();
        Assert.Equal(4, ai.GetComponent<Rigidbody2D>().velocity.x);

        GameObject cam = new GameObject("cam", typeof(BoxCollider2D)) { tag = "MainCamera" };
        sprite.enabled = false;
        // The wall has a BoxCollider2D only because Contact added one. An untagged trigger must
        // not show the sprite.
        ai.SendMessage("OnTriggerEnter2D", wall.GetComponent<Collider2D>());
        Assert.False(sprite.enabled);
        // Entering the MainCamera-tagged trigger enables the child sprite, and leaving it disables
        // the sprite again.
        ai.SendMessage("OnTriggerEnter2D", cam.GetComponent<Collider2D>());
        Assert.True(sprite.enabled);
        ai.SendMessage("OnTriggerExit2D", cam.GetComponent<Collider2D>());
        Assert.False(sprite.enabled);
    }

    [Fact]
    public void BasicAIPatrolsItsPointsInOrderStopsAtThemAndRoamsWithoutPoints()
    {
        BasicAI ai = Npc(BasicAI.MovementType.Patrol);
        Transform a = new GameObject("a").transform, b = new GameObject("b").transform;
        // Points on opposite sides of the start make the visiting order show in the sign of the
        // speed.
        a.position = new Vector3(3, 0, 0);
        b.position = new Vector3(-3, 0, 0);
        ai.patrolParameters.patrolPoints = new[] { a, b };
        List<float> speeds = new List<float>();
        for (int i = 0; i < 250; i++)
        {
            Host.Frame();
            float vx = ai.GetComponent<Rigidbody2D>().velocity.x;
            // Records only changes in speed, collapsing runs of equal values.
            if (speeds.Count == 0 || speeds[speeds.Count - 1] != vx) speeds.Add(vx);
        }
        // Right towards a, stop, left towards b, stop, right again: the points are visited in list
        // order with a stop at each.
        Assert.Equal(new[] { 4f, 0, -4, 0, 4 }, speeds.GetRange(0, 5));
        Assert.InRange(ai.transform.position.x, -3, 3);
        // With random picks, each stop must still be near a point: |x| between 2 and 4, around the
        // ±3 positions.
        ai.patrolParameters.pickRandomPoint = true;
        for (int i = 0; i < 300; i++)
        {
            Host.Frame();
            if (ai.GetComponent<Rigidbody2D>().velocity.x == 0) Assert.InRange(Mathf.Abs(ai.transform.position.x), 2, 4);
        }

        // A second patrolling NPC without points must log the error after one frame and fall back
        // to Roam.
        BasicAI lost = Npc(BasicAI.MovementType.Patrol);
        Host.Frame();
        Assert.True(Logged("npc cannot patrol. Patrol points have not been set."));
        Assert.Equal(BasicAI.MovementType.Roam, lost.movement);
    }

    /// <summary>
    /// Adds an Animator up front and runs two frames, so start-up has finished before the test
    /// acts.
    /// </summary>
    static TopDown_AI TopDown(TopDown_AI.MovementType idle)
    {
        GameObject go = new GameObject("topdown", typeof(Animator));
        go.SetActive(false);
        TopDown_AI ai = go.AddComponent<TopDown_AI>();
        ai.idleMovementType = idle;
        ai.decisionTime = 0.5f;
        ai.movementSpeed = 2;
        go.SetActive(true);
        Frames(2);
        return ai;
    }

    [Fact]
    public void TopDownAIMovesByItsTypeAndTurnsAtWalls()
    {
        // For Avoid and Diagonal, a Wall contact with an upward normal must leave the velocity at
        // (0, -2) a second later.
        foreach (var type in new[] { TopDown_AI.MovementType.Avoid, TopDown_AI.MovementType.Diagonal })
        {
            TopDown_AI keeper = TopDown(type);
            keeper.SendMessage("OnCollisionEnter2D", Contact(new GameObject("wall") { tag = "Wall" }, Vector2.up));
            Host.Run(1);
            Assert.Equal(new Vector2(0, -2), keeper.GetComponent<Rigidbody2D>().velocity);
        }

        // For Roam and Chase, gravity must be off and the first velocity is straight down at
        // movementSpeed. A Wall contact must change direction within 0.1 s while speed and the
        // Animator "Speed" both stay 2, to three decimals.
        foreach (var type in new[] { TopDown_AI.MovementType.Roam, TopDown_AI.MovementType.Chase })
        {
            TopDown_AI ai = TopDown(type);
            Rigidbody2D body = ai.GetComponent<Rigidbody2D>();
            Assert.Equal(0, body.gravityScale);
            Host.Frame();
            Vector2 before = body.velocity;
            Assert.Equal(new Vector2(0, -2), before);
            ai.SendMessage("OnCollisionEnter2D", Contact(new GameObject("wall") { tag = "Wall" }, Vector2.up));
            Host.Run(0.1f);
            Assert.NotEqual(before, body.velocity);
            Assert.Equal(2, body.velocity.magnitude, 3);
            Assert.Equal(2, ai.GetComponent<Animator>().GetFloat("Speed"), 3);
        }
    }

    [Fact]
    public void TopDownAIDamageStunsPushesMakesFluffAndKills()
    {
        TopDown_AI ai = TopDown(TopDown_AI.MovementType.Avoid);
        ai.fluff = new GameObject("fluff");
        Rigidbody2D body = ai.GetComponent<Rigidbody2D>();
        int deaths = 0;
        TopDown_AI.NpcDeadEvent counter = () => deaths++;
        TopDown_AI.OnNpcDead += counter;

        // Damage 3.7 with push (5, 0) and stun 0.3 must leave health at 7. The push replaces the x
        // velocity while the downward -2 stays, and one to four fluff copies appear.
        ai.Damage(3.7f, new Vector2(5, 0), 0.3f);
        Assert.Equal(7, ai.health);
        Assert.Equal(new Vector2(5, -2), body.velocity);
        Assert.InRange(Named("fluff(Clone)").Length, 1, 4);
        // A second hit right after the first must not lower health.
        ai.Damage(3, Vector2.zero);
        Assert.Equal(7, ai.health);
        // The pushed velocity still holds at 0.2 s and is gone by 0.6 s, back to (0, -2).
        Host.Run(0.2f);
        Assert.Equal(new Vector2(5, -2), body.velocity);
        Host.Run(0.4f);
        Assert.Equal(new Vector2(0, -2), body.velocity);

        // A UsableItem hit counts only when it is fast enough and lands on the NPC's own collider.
        // Relative speed 5 does nothing, and 11 on an Armor-tagged collider does nothing. Speed 11
        // on the NPC's own collider takes the item's damage of 2, from 7 to 5.
        GameObject item = new GameObject("sword", typeof(UsableItem));
        item.GetComponent<UsableItem>().damage = 2;
        ai.SendMessage("OnCollisionEnter2D", Contact(item, Vector2.up, new Vector2(5, 0)));
        Assert.Equal(7, ai.health);
        ai.SendMessage("OnCollisionEnter2D", Contact(item, Vector2.up, new Vector2(11, 0), new GameObject("shield", typeof(BoxCollider2D)) { tag = "Armor" }.GetComponent<Collider2D>()));
        Assert.Equal(7, ai.health);
        ai.SendMessage("OnCollisionEnter2D", Contact(item, Vector2.up, new Vector2(11, 0), ai.gameObject.AddComponent<BoxCollider2D>()));
        Assert.Equal(5, ai.health);

        // Waiting 0.6 s lets the window pass in which the earlier hit blocked damage. The
        // following 5 damage must kill: OnNpcDead fires once, and the component is destroyed by
        // the next frame.
        Host.Run(0.6f);
        ai.Damage(5, Vector2.zero);
        Host.Frame();
        // OnNpcDead is static, so the handler is removed to keep it from counting in later tests.
        TopDown_AI.OnNpcDead -= counter;
        Assert.Equal(1, deaths);
        Assert.True(ai == null);
    }

    [Fact]
    public void CharacterSightSeesATargetInItsConeNearestOnTheRay()
    {
        // Names layer 9 "Sight", so objects placed on layer 9 block vision.
        LayerMask.layers["Sight"] = 9;
        GameObject npc = new GameObject("npc", typeof(CircleCollider2D));
        npc.GetComponent<CircleCollider2D>().radius = 5;
        npc.SetActive(false);
        CharacterSight sight = npc.AddComponent<CharacterSight>();
        // With debug on, each check draws a ray into Debug.rays, which the assertions read.
        sight.debug = true;
        sight.targetTags.Add("Player");
        sight.visionBlockingLayers.Add("Sight");
        npc.SetActive(true);
        GameObject target = new GameObject("target", typeof(CircleCollider2D)) { tag = "Player", layer = 9 };

        // At (3, 1) the target is in the cone: one green ray whose end is the target's position.
        target.transform.position = new Vector3(3, 1, 0);
        npc.SendMessage("OnTriggerStay2D", target.GetComponent<Collider2D>());
        Assert.Single(Debug.rays);
        Assert.Equal(Color.green, Debug.rays[0].color);
        Near(target.transform.position, Debug.rays[0].start + Debug.rays[0].dir);

        // Straight above at (0, 3), the ray is drawn gray.
        target.transform.position = new Vector3(0, 3, 0);
        npc.SendMessage("OnTriggerStay2D", target.GetComponent<Collider2D>());
        Assert.Equal(Color.gray, Debug.rays[1].color);

        // With a blocking wall halfway to the target, the third check must add no ray and must log
        // the wall as the closest object.
        GameObject wall = new GameObject("wall", typeof(BoxCollider2D)) { layer = 9 };
        wall.transform.position = new Vector3(0, 1.5f, 0);
        npc.SendMessage("OnTriggerStay2D", target.GetComponent<Collider2D>());
        Assert.Equal(2, Debug.rays.Count);
        Assert.True(Logged("closest object is wall"));
    }
}
