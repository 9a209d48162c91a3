/*
 * Tests the platformer controllers, the top-down scheme, the first-person 3D controller and
 * several small helpers. Each test sets Input axes, buttons and keys, advances Host frames, and
 * reads back velocities, scale, Animator parameters, log text and layer-collision ignores. Player
 * builds a grounded character whose private inspector fields are set by reflection before
 * activation. Each Theory runs the same expectations against both RC_CharacterController and
 * RC_PlatformController2D. Input values persist across frames until changed, so Press holds a
 * button for exactly one frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ControllerTests : EngineTest
{
    /// <summary>A player on a ground collider, with the controller's inspector fields set.</summary>
    static Component Player(Type controller, Action<Component> inspect = null)
    {
        // The jump test reads the ignore state between layers 10 and 11 by number.
        LayerMask.layers["Ground"] = 8;
        LayerMask.layers["Player"] = 10;
        LayerMask.layers["OneWayPlatform"] = 11;
        // The ground spans y -1.5 to -0.5, so its top is level with the check point 0.5 below the
        // player's origin.
        GameObject ground = new GameObject("ground", typeof(BoxCollider2D)) { layer = 8 };
        ground.transform.position = new Vector3(0, -1, 0);
        ground.GetComponent<BoxCollider2D>().size = new Vector2(100, 1);

        GameObject player = new GameObject("player", typeof(AudioSource)) { layer = 10 };
        player.SetActive(false);
        Transform check = new GameObject("check").transform;
        check.SetParent(player.transform);
        check.localPosition = new Vector3(0, -0.5f, 0);
        // AddComponent(Type) lets one helper serve both controller classes. whatIsGround is the
        // mask 1 << 8 = 256, which covers the ground layer only.
        Component c = player.AddComponent(controller);
        Inspect(c, "groundCheck", check);
        Inspect(c, "whatIsGround", (LayerMask)(1 << 8));
        inspect?.Invoke(c);
        player.SetActive(true);
        // Two frames pass before any test reads state.
        Frames(2);
        return c;
    }

    /// <summary>
    /// Releases the button without running another frame, so the release takes effect on the
    /// caller's next frame.
    /// </summary>
    static void Press(string button)
    {
        Input.SetButton(button, true);
        Host.Frame();
        Input.SetButton(button, false);
    }

    [Theory]
    [InlineData(typeof(RC_CharacterController))]
    [InlineData(typeof(RC_PlatformController2D))]
    public void PlatformerMovesFlipsRunsAndCrouches(Type controller)
    {
        Component player = Player(controller, c => Inspect(c, "canRun", true));
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();

        // Full right input must give 5 with a scale of +1, and holding Run raises the speed to 7.
        Input.SetAxis("Horizontal", 1);
        Frames(3);
        Assert.Equal(5, body.velocity.x);
        Assert.Equal(1, player.transform.localScale.x);
        Input.SetButton("Run", true);
        Frames(3);
        Assert.Equal(7, body.velocity.x);

        // Reversing keeps the run speed at -7 and flips the scale to -1. Adding down input
        // crouches, which drops the speed to -1.5 with Crouching and Ground both true.
        Input.SetAxis("Horizontal", -1);
        Frames(3);
        Assert.Equal(-7, body.velocity.x);
        Assert.Equal(-1, player.transform.localScale.x);
        Input.SetAxis("Vertical", -1);
        Frames(3);
        Assert.Equal(-1.5f, body.velocity.x);
        Assert.True(player.GetComponent<Animator>().GetBool("Crouching"));
        Assert.True(player.GetComponent<Animator>().GetBool("Ground"));
    }

    [Theory]
    [InlineData(typeof(RC_CharacterController))]
    [InlineData(typeof(RC_PlatformController2D))]
    public void PlatformerJumpsSuperJumpsAndAirJumpsWithDegradingForce(Type controller)
    {
        Component player = Player(controller, c => Inspect(c, "airJumpsAllowed", 2));
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();

        // Holding down when Jump is pressed makes this the super jump: y velocity 680 and a
        // "jumping" log.
        Input.SetAxis("Vertical", -1);
        Frames(2);
        Press("Jump");
        Assert.Equal(680, body.velocity.y);
        Assert.True(Logged("jumping"));

        // Two frames later y must still read 680 with Ground false. Collisions between layers 10
        // and 11 must be ignored while rising.
        Input.SetAxis("Vertical", 0);
        Frames(2);
        Assert.Equal(680, body.velocity.y);
        Assert.False(player.GetComponent<Animator>().GetBool("Ground"));
        Assert.True(Physics2D.GetIgnoreLayerCollision(10, 11));
        // Each air jump is expected to be 0.9 times the last: 549 × 0.9 = 494.1, then 549 × 0.81 =
        // 444.69.
        Press("Jump");
        Near(549 * 0.9f, body.velocity.y, 0.01f);
        Host.Frame();
        Press("Jump");
        Near(549 * 0.81f, body.velocity.y, 0.01f);
        Host.Frame();
        // A third air press exceeds airJumpsAllowed = 2, so only two "double jumping" lines may
        // exist.
        Press("Jump");
        Assert.Equal(2, Debug.messages.FindAll(m => m == "Log: double jumping").Count);

        // A falling velocity must turn the layer ignore back off.
        body.velocity = new Vector2(0, -1);
        Host.Frame();
        Assert.False(Physics2D.GetIgnoreLayerCollision(10, 11));
    }

    [Theory]
    [InlineData(typeof(RC_CharacterController))]
    [InlineData(typeof(RC_PlatformController2D))]
    public void PlatformerWithoutAirControlKeepsItsAirborneSpeed(Type controller)
    {
        Component player = Player(controller, c =>
        {
            // The enum type comes from the field itself, so "None" is parsed correctly for
            // whichever controller is under test.
            var field = c.GetType().GetField("airMovement");
            field.SetValue(c, Enum.Parse(field.FieldType, "None"));
        });
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        // Placed at y = 5 with x velocity 2, the player is airborne. Left input must leave the x
        // velocity at 2.
        player.transform.position = new Vector3(0, 5, 0);
        body.velocity = new Vector2(2, 0);

        Input.SetAxis("Horizontal", -1);
        Frames(3);
        Assert.Equal(2, body.velocity.x);
    }

    [Fact]
    public void CharacterControllerTopDownSetsVelocityOnBothAxes()
    {
        Component player = Player(typeof(RC_CharacterController), c => Inspect(c, "controlScheme", RC_CharacterController.ControlScheme.TopDown));
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();

        Input.SetAxis("Horizontal", -1);
        Input.SetAxis("Vertical", 1);
        Frames(2);
        // Both axes set the velocity directly, to (-5, 5). The scale flips to -1 and Speed reads
        // 1.
        Assert.Equal(new Vector2(-5, 5), body.velocity);
        Assert.Equal(-1, player.transform.localScale.x);
        Assert.Equal(1, player.GetComponent<Animator>().GetFloat("Speed"));

        // With no input, the last velocity stays while Speed drops to 0.
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        Frames(2);
        Assert.Equal(new Vector2(-5, 5), body.velocity);
        Assert.Equal(0, player.GetComponent<Animator>().GetFloat("Speed"));
    }

    [Fact]
    public void AnimatorSpeedStartsOnlyAboveTheThreshold()
    {
        RC_AnimatorSpeedFromRigidbody driver = new GameObject("driver").AddComponent<RC_AnimatorSpeedFromRigidbody>();
        Rigidbody2D body = driver.GetComponent<Rigidbody2D>();
        // Kinematic, so gravity does not alter the velocities set below.
        body.isKinematic = true;

        // Magnitude 10 must leave Animator.speed at 0. (0, 20), with magnitude 20, must give 2 to
        // four decimals.
        body.velocity = new Vector2(6, 8);
        Host.Frame();
        Assert.Equal(0, driver.GetComponent<Animator>().speed);
        body.velocity = new Vector2(0, 20);
        Host.Frame();
        Assert.Equal(2, driver.GetComponent<Animator>().speed, 4);
    }

    /// <summary>
    /// Counts calls of Hurt, the method name the checker is set to send.
    /// </summary>
    class Hurtable : MonoBehaviour
    {
        public int hurts;
        void Hurt() { hurts++; }
    }

    [Fact]
    public void CollisionCheckerSendsItsMessageOnDangerousTagsOnly()
    {
        GameObject go = new GameObject("checked", typeof(Hurtable));
        RC_CollisionChecker2D checker = go.AddComponent<RC_CollisionChecker2D>();
        checker.dangerousTags = new[] { "Enemy", "Spikes" };
        checker.methodNameOnCollision = "Hurt";
        Collider2D spikes = new GameObject("spikes", typeof(BoxCollider2D)) { tag = "Spikes" }.GetComponent<Collider2D>();
        Collider2D friend = new GameObject("friend", typeof(BoxCollider2D)) { tag = "Friend" }.GetComponent<Collider2D>();

        // All four callbacks with the Spikes collider must call Hurt, and the two with the
        // Friend-tagged one must not, giving 4.
        go.SendMessage("OnTriggerEnter2D", spikes);
        go.SendMessage("OnTriggerStay2D", spikes);
        go.SendMessage("OnCollisionEnter2D", new Collision2D { collider = spikes });
        go.SendMessage("OnCollisionStay2D", new Collision2D { collider = spikes });
        go.SendMessage("OnTriggerEnter2D", friend);
        go.SendMessage("OnCollisionEnter2D", new Collision2D { collider = friend });
        Assert.Equal(4, go.GetComponent<Hurtable>().hurts);
    }

    /// <summary>
    /// Names each sprite so Shown can report what an image holds. Fills the bar to images × 2,
    /// since each image covers two health points.
    /// </summary>
    static H2DHudLifeBar LifeBar(int images)
    {
        H2DHudLifeBar bar = new GameObject("bar").AddComponent<H2DHudLifeBar>();
        bar.fullHealth = new Sprite { name = "full" };
        bar.halfHealth = new Sprite { name = "half" };
        bar.emptyHealth = new Sprite { name = "empty" };
        bar.flashFullHealth = new Sprite { name = "flashFull" };
        bar.flashHalfHealth = new Sprite { name = "flashHalf" };
        for (int i = 0; i < images; i++)
            bar.canvasImages.Add(new GameObject("heart" + i).AddComponent<Image>());
        bar.SetHealthBar(images * 2);
        return bar;
    }

    /// <summary>
    /// Gives each image's sprite name, or "-" for a disabled image, joined with commas.
    /// </summary>
    static string Shown(H2DHudLifeBar bar) =>
        string.Join(",", bar.canvasImages.ConvertAll(i => i.enabled ? i.sprite.name : "-"));

    [Fact]
    public void CollisionManagerTakesTheDangerAreasDamageIntoTheStatsAndLifeBar()
    {
        GameObject hero = new GameObject("hero", typeof(H2DCharacterStats), typeof(RC_CollisionManager));
        H2DCharacterStats stats = hero.GetComponent<H2DCharacterStats>();
        stats.health = 6;
        stats.lifeBar = LifeBar(3);
        GameObject lava = new GameObject("lava", typeof(BoxCollider2D), typeof(RC_DamageArea)) { tag = "Danger" };
        lava.GetComponent<RC_DamageArea>().damage = 3;
        Host.Frame();

        // Trigger Enter and Stay on the Danger-tagged lava, then Enter after its tag is cleared,
        // must together take only 3 (6 → 3). The bar then shows full, flashFull, empty.
        hero.SendMessage("OnTriggerEnter2D", lava.GetComponent<Collider2D>());
        hero.SendMessage("OnTriggerStay2D", lava.GetComponent<Collider2D>());
        lava.tag = "Untagged";
        hero.SendMessage("OnTriggerEnter2D", lava.GetComponent<Collider2D>());
        Assert.Equal(3, stats.health);
        Assert.Equal("full,flashFull,empty", Shown(stats.lifeBar));
        // The damage area's hit must leave the velocity at zero.
        Assert.Equal(Vector2.zero, hero.GetComponent<Rigidbody2D>().velocity);

        // Damage 1.5 must lower health by 1 (3 → 2) and set the velocity to the push (2, 3).
        stats.Damage(1.5f, new Vector2(2, 3));
        Assert.Equal(2, stats.health);
        Assert.Equal(new Vector2(2, 3), hero.GetComponent<Rigidbody2D>().velocity);
        stats.Damage(1, Vector2.zero);
        Host.Run(0.6f);
        // After the last 3-damage hit, health must read 0 rather than a negative value, and every
        // image shows empty.
        stats.Damage(3, Vector2.zero);
        Host.Run(0.6f);
        Assert.Equal(0, stats.health);
        Assert.Equal("empty,empty,empty", Shown(stats.lifeBar));
    }

    [Fact]
    public void LifeBarShowsFullHalfAndEmptyWithFlashesAndHidesImagesPastMax()
    {
        // The bar starts full at health 6, and all three images read full after 0.6 s.
        H2DHudLifeBar bar = LifeBar(3);
        Host.Run(0.6f);
        Assert.Equal("full,full,full", Shown(bar));

        // At health 3 the middle image flashes flashFull, then settles on half after 0.6 s. At 2
        // it flashes flashHalf, then settles on empty.
        bar.SetHealthBar(3);
        Assert.Equal("full,flashFull,empty", Shown(bar));
        Host.Run(0.6f);
        Assert.Equal("full,half,empty", Shown(bar));

        bar.SetHealthBar(2);
        Assert.Equal("full,flashHalf,empty", Shown(bar));
        Host.Run(0.6f);
        Assert.Equal("full,empty,empty", Shown(bar));

        // A max of 2 hides the third image even at health 6.
        bar.SetHealthBar(6, 2);
        Assert.Equal("full,full,-", Shown(bar));
    }

    [Fact]
    public void PlayerController3DWalksRunsCrouchesJumpsOnlyWhilePlayingAndPushesBodies()
    {
        GameObject manager = new GameObject("manager", typeof(RC_GameManager));
        GameObject player = new GameObject("fps");
        player.SetActive(false);
        player.transform.position = new Vector3(0, 1, 0);
        GameObject eye = new GameObject("eye", typeof(Camera));
        eye.transform.SetParent(player.transform);
        eye.transform.localPosition = new Vector3(0, 0.8f, 0);
        // m_UseHeadBob is set by reflection. The camera child at local y 0.8 is the eye that the
        // bob moves.
        Inspect(player.AddComponent<RC_PlayerController3D>(), "m_UseHeadBob", true);
        player.SetActive(true);
        CharacterController body = player.GetComponent<CharacterController>();
        Host.Frame();

        // Walking for 1 s must reach z ≈ 5 while grounded, with the bob moving the eye sideways.
        // Running with LeftShift adds about 10 (z ≈ 15), and crouching with LeftControl adds only
        // about 2 (z ≈ 17).
        Input.SetAxis("Vertical", 1);
        Host.Run(1);
        Near(5, player.transform.position.z, 0.15f);
        Assert.True(body.isGrounded);
        Assert.NotEqual(0f, eye.transform.localPosition.x);
        Input.SetKey(KeyCode.LeftShift, true);
        Host.Run(1);
        Near(15, player.transform.position.z, 0.3f);
        Input.SetKey(KeyCode.LeftShift, false);
        Input.SetKey(KeyCode.LeftControl, true);
        Host.Run(1);
        Near(17, player.transform.position.z, 0.3f);
        Input.SetKey(KeyCode.LeftControl, false);
        Input.SetAxis("Vertical", 0);

        // A jump from y = 1 must rise above y = 2 within 0.3 s.
        Press("Jump");
        Host.Run(0.3f);
        Assert.True(player.transform.position.y > 2);
        // A kinematic crate must get no velocity from the hit, and a non-kinematic one must gain
        // upward velocity.
        GameObject crate = new GameObject("crate", typeof(BoxCollider), typeof(Rigidbody));
        crate.GetComponent<Rigidbody>().isKinematic = true;
        player.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = crate.GetComponent<Collider>() });
        Assert.Equal(Vector3.zero, crate.GetComponent<Rigidbody>().velocity);
        crate.GetComponent<Rigidbody>().isKinematic = false;
        player.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = crate.GetComponent<Collider>() });
        Assert.True(crate.GetComponent<Rigidbody>().velocity.y > 0);
        // While falling and landing, the eye must dip below 0.75. It then settles at 0.8, with the
        // player grounded at y = 1.
        float lowest = 1;
        for (int i = 0; i < 75; i++)
        {
            Host.Frame();
            lowest = Mathf.Min(lowest, eye.transform.localPosition.y);
        }
        Assert.True(lowest < 0.75f, "landing bob " + lowest);
        Near(0.8f, eye.transform.localPosition.y);
        Near(1, player.transform.position.y);
        Assert.True(body.isGrounded);

        // Escape pauses the game: state Paused, cursor free and visible, and 0.5 s of forward
        // input must not move the player.
        Input.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Assert.Equal(RC_GameManager.GameState.Paused, RC_GameManager.instance.CurrentGameState);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Vector3 paused = player.transform.position;
        Input.SetAxis("Vertical", 1);
        Host.Run(0.5f);
        Assert.Equal(paused, player.transform.position);

        // A second Escape resumes the game: cursor locked and hidden, and the player moves more
        // than 2 forward in 0.5 s.
        Input.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Host.Run(0.5f);
        Assert.True(player.transform.position.z > paused.z + 2);
    }
}
