// The start: does the host's part that Unity plays in a game. It builds one scene from the
// toolkit's components, feeds input frame by frame, presses the UI buttons, and prints the log.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

static class Program
{
    static void Main()
    {
        // Layer 8 is named "Ground" here; the ground object is put on layer 8, and the
        // controller's mask 1 << 8 = 256 selects only that layer.
        LayerMask.layers["Ground"] = 8;
        // A fixed seed makes every Random draw repeat from run to run, so the printed log comes
        // out the same each time.
        Random.InitState(3);

        // RC_GameManager's Awake makes it the instance that the static ShakeCamera starts its
        // coroutine on; Escape would toggle pause, but this run never presses it.
        GameObject manager = new GameObject("GameManager", typeof(RC_GameManager));

        // Phony's state is static: its mixer and lists are set before its Start.
        AudioClip beep = AudioClip.Create("beep", 22050, 1, 44100, false);
        Phony.mixer = new AudioMixer("SoundFx", "Music");
        // The id "beep" is the name PlayOnInput asks for below; the clip is 22050 samples at 44100
        // Hz, half a second of mono sound.
        Phony.sounds = new List<Phony.PhonySound> { new Phony.PhonySound { id = "beep", clip = beep } };
        Phony.music = new Phony.PhonyTrack[0];
        GameObject phony = new GameObject("Phony", typeof(Phony));

        GameObject ground = new GameObject("Ground", typeof(BoxCollider2D)) { layer = 8 };
        ground.transform.position = new Vector3(0, -1, 0);
        ground.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);

        GameObject player = new GameObject("Player", typeof(AudioSource), typeof(BoxCollider2D)) { tag = "Player" };
        GameObject groundCheck = new GameObject("GroundCheck");
        groundCheck.transform.SetParent(player.transform);
        // With the player at the origin, the check sits at y = -0.5, the top edge of the ground
        // box, which is centred at -1 with height 1 and so spans -1.5 to -0.5.
        groundCheck.transform.localPosition = new Vector3(0, -0.5f, 0);
        RC_PlatformController2D controller = player.AddComponent<RC_PlatformController2D>();
        controller.groundCheck = groundCheck.transform;
        controller.whatIsGround = 1 << 8;
        // The Rigidbody2D is read only after RC_PlatformController2D has been added, since no line
        // here adds one directly.
        player.GetComponent<Rigidbody2D>().mass = 60;

        // The MainCamera tag makes this Camera.main, the camera RC_GameManager.ShakeCamera moves.
        GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        RC_BoundingCamera bounding = camera.AddComponent<RC_BoundingCamera>();
        bounding.distance = 10;
        bounding.easingTime = 0.3f;

        GameObject enemy = new GameObject("Slime");
        enemy.transform.position = new Vector3(6, 0, 0);
        BasicAI ai = enemy.AddComponent<BasicAI>();
        ai.movementParameters = new BasicAI.MovementParameters();
        ai.patrolParameters = new BasicAI.PatrolParameters();
        ai.decisionTime = 0.25f;

        PlayOnInput beepOnA = new GameObject("BeepOnA").AddComponent<PlayOnInput>();
        beepOnA.input = string.Empty;
        beepOnA.sound = "beep";
        beepOnA.targetGameObject = player;

        // The item id is uppercase because RC_Inventory compares ids exactly.
        GameObject store = new GameObject("Store", typeof(RC_Inventory), typeof(StoreTest));
        store.GetComponent<RC_Inventory>().items.Add(new RC_Inventory.Item { id = "COIN", count = 10 });
        store.GetComponent<StoreTest>().inventory = store.GetComponent<RC_Inventory>();

        NameGenerationTest names = new GameObject("Names").AddComponent<NameGenerationTest>();

        // At 0.02 s per frame, 150 frames make 3 s of game time, with one fixed step per frame
        // because fixedDeltaTime is also 0.02.
        for (int frame = 1; frame <= 150; frame++)
        {
            // Right is held for frames 5 to 29, which is 25 frames or 0.5 s.
            if (frame == 5) Input.SetAxis("Horizontal", 1);
            if (frame == 30) Input.SetAxis("Horizontal", 0);
            // The stand-in has no gravity, so after this jump the player keeps rising at a constant speed.
            if (frame == 31) Input.SetButton("Jump", true);
            // Jump counts as pressed down only during frame 31, because Host.Frame clears the down
            // sets at the end of each frame.
            if (frame == 32) Input.SetButton("Jump", false);
            // A is held for frame 40 alone, so GetKeyDown(KeyCode.A) is true for that one frame.
            if (frame == 40) Input.SetKey(KeyCode.A, true);
            if (frame == 41) Input.SetKey(KeyCode.A, false);
            if (frame == 50)
            {
                // As the store's and the name panel's buttons would.
                store.GetComponent<StoreTest>().RemoveCoins(3);
                // Twenty is more than the coins held, and RC_Inventory.RemoveItem returns false
                // for such a request and leaves the count unchanged.
                store.GetComponent<StoreTest>().RemoveCoins(20);
                // The values 1 and 2 are NameType.Fantasy and Gender.Female.
                names.SetNameType(1);
                names.SetGender(2);
                names.GenerateFullName();
            }

            // Input set above in this loop pass is read during this frame.
            Host.Frame();

            // Reports come every 0.5 s, six in all, and the first shows t=0.50s; the count
            // includes only objects tagged Untagged whose name is "beep".
            if (frame % 25 == 0)
                Debug.Log(string.Format("t={0:F2}s player at {1} moving {2}, {3} at {4} moving {5}, {6} sound object(s), camera at {7}",
                    Time.time, player.transform.position, player.GetComponent<Rigidbody2D>().velocity, enemy.name,
                    enemy.transform.position, enemy.GetComponent<Rigidbody2D>().velocity,
                    Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "beep").Length, camera.transform.position));
        }

        // items[0] is the COIN stack added at setup.
        Debug.Log("Coins left: " + store.GetComponent<RC_Inventory>().items[0].count);
        // Debug.messages also holds the errors logged for exceptions thrown inside scripts, so
        // those print here too.
        foreach (string line in Debug.messages) Console.WriteLine(line);
    }
}
