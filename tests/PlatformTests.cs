/*
 * Drives the platform demo scene with simulated key presses and steps, then checks the player's
 * position and velocity, audio lines in the log, camera values, scene objects and pooled effects.
 * Every test begins with LoadPlatform, so each one starts from a freshly loaded scene. The helpers
 * work together: Put teleports the player and settles it, Hold presses a key for a span of running
 * time, and Player and Body are looked up again on every read. Most tests end by checking that
 * nothing threw during the run.
 */
using System.Linq;
using EZObjectPools;
using Tiled2Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene p_platform_demo: movement, pause, world objects, effects and pools, tiled map parts.
/// </summary>
public class PlatformTests : GameTest
{
    /// <summary>
    /// Expression-bodied, so Find runs on each access; after LoadPlatform loads the scene again,
    /// this reaches the new scene's player and never a stale one.
    /// </summary>
    PlatformerPlayer Player => Find<PlatformerPlayer>();
    Rigidbody2D Body => Player.GetComponent<Rigidbody2D>();

    void LoadPlatform()
    {
        Load("p_platform_demo");
        Step(5);
    }

    // Puts the player down at x (feet at y) and lets it settle; the reactions still come through physics.
    void Put(float x, float y = 0f)
    {
        // The transform position is the body's centre, so the 0.5 offset puts its feet at y.
        // GroundCheckJumpAndGlide relies on this when it expects y - 0.5 ≈ 0 after a landing.
        Player.transform.position = new Vector3(x, y + 0.5f, 0f);
        // Clears any momentum from before the teleport, so a player moved in mid-fall does not
        // keep falling at its old speed at the new spot.
        Body.velocity = Vector2.zero;
        Step(3);
    }

    void Hold(KeyCode key, float seconds)
    {
        Input.Press(key);
        Run(seconds);
        Input.Release(key);
        // One more step after the release lets the release take effect before the caller asserts
        // anything.
        Step();
    }

    /// <summary>
    /// Splits the log into lines and counts those that contain the text. For example, a log of
    /// "a\nab\nb" with "a" gives 2.
    /// </summary>
    int Count(string line) => Log.Split('\n').Count(l => l.Contains(line));

    /// <summary>
    /// GameObject.Find only returns active objects, so a NotNull on its result also shows that the
    /// object is active.
    /// </summary>
    static GameObject Named(string name) => GameObject.Find(name);

    [Fact]
    public void MovementJob_ArrowsWalkSpaceJumpsCameraFollows()
    {
        LoadPlatform();
        Run(1.2f);
        float startX = Player.transform.position.x;
        Hold(KeyCode.RightArrow, 1f);
        // One second of walking should cover 2.5 to 3.5 units; the range leaves room for speeding
        // up from a stand.
        Assert.InRange(Player.transform.position.x - startX, 2.5f, 3.5f);
        Assert.Contains("[Audio] Play Footsteps_Dirt", Log);

        Input.Press(KeyCode.Space);
        Step(6);
        Assert.False(Player.Movement.IsGrounded);
        // The player stands at y 0.5, so a value above 0.7 after six steps shows it has actually
        // lifted off.
        Assert.True(Player.transform.position.y > 0.7f);
        Input.Release(KeyCode.Space);
        RunUntil(() => Player.Movement.IsGrounded, 3f, "landing");
        Step(3);
        Assert.Contains("[Audio] Play Jump_Woosh", Log);
        Assert.Contains("[Audio] Play Footsteps_Dirt_Landing", Log);
        // After about three units of walking right, a camera x above 1.5 shows that it moved with
        // the player.
        Assert.True(Find<Camera>().transform.position.x > 1.5f, "camera follows the player");
        AssertNoExceptions();
    }

    [Fact]
    public void GroundCheckJumpAndGlide()
    {
        LoadPlatform();
        Run(1.2f);
        Assert.True(Player.Movement.IsGrounded);

        // Jump: up at the jump force; no second jump in the air.
        Tap(KeyCode.Space);
        Step(2);
        Assert.False(Player.Movement.IsGrounded);
        Assert.True(Body.velocity.y > 4f);
        RunUntil(() => Body.velocity.y < -1f, 2f, "falling");
        float fallSpeed = Body.velocity.y;
        Tap(KeyCode.Space);
        Step(2);
        // The fall speed is negative. An air jump would turn it positive, far above fallSpeed +
        // 0.5, while ordinary falling only grows more negative.
        Assert.True(Body.velocity.y < fallSpeed + 0.5f, "no jump in the air");

        // Released jump then held: glides down at the glide speed.
        Input.Press(KeyCode.Space);
        Step(3);
        Assert.True(Player.Movement.ActuallyGliding);
        // Compared to one decimal place, so any descent between about -0.25 and -0.15 counts as
        // the glide speed.
        Assert.Equal(-0.2f, Body.velocity.y, 1);
        Input.Release(KeyCode.Space);
        RunUntil(() => Player.Movement.IsGrounded, 20f, "landing");
        Assert.Equal(0f, Player.transform.position.y - 0.5f, 1);
        AssertNoExceptions();
    }

    // Dirt and Log landings play their sounds in the movement and bridge tests; other ground is silent.
    [Fact]
    public void NoLandingSoundOnOtherGround()
    {
        LoadPlatform();
        Run(1.2f);
        // A drop from y 2 gives a real landing. The check below looks for any "_Landing" line, so
        // neither the Dirt nor the Log landing sound may appear.
        Put(40f, 2f);
        RunUntil(() => Player.Movement.IsGrounded, 2f, "landing");
        Step(2);
        Assert.DoesNotContain("_Landing", Log);
    }

    [Fact]
    public void CameraKeepsInsideBoundsAndFocusZoneZooms()
    {
        LoadPlatform();
        var camera = Find<Camera>();
        Put(-59f);
        Run(2f);
        // With the player at -59, close to the left edge, the camera's visible area must stay at
        // or right of -60; the 0.01 allows for float error.
        Assert.True(CameraTools.OrthographicBounds(camera).min.x >= -60.01f, "left bound");
        Assert.True(CameraTools.OrthographicBounds(camera).min.y >= -3.01f, "bottom bound");

        Put(30f);
        Run(1.5f);
        // At x 30 a focus zone sets the size to 7 and holds the camera at 31. At 40 the size is
        // back to 5, and after two more seconds the camera has caught up to x 40.
        Assert.Equal(7f, camera.orthographicSize, 2);
        Assert.Equal(31f, camera.transform.position.x, 1);
        Put(40f);
        Run(2f);
        Assert.Equal(5f, camera.orthographicSize, 2);
        Run(2f);
        Assert.Equal(40f, camera.transform.position.x, 0);
        AssertNoExceptions();
    }

    [Fact]
    public void PauseJob_EscapeFreezesAndResumesQuitExits()
    {
        LoadPlatform();
        Run(1.5f);
        Tap(KeyCode.Escape);
        // Time.time is scaled time, so with timeScale at 0 it stops as well, which the next checks
        // rely on.
        Assert.Equal(0f, Time.timeScale);
        float x = Player.transform.position.x;
        float time = Time.time;
        Hold(KeyCode.RightArrow, 0.5f);
        Assert.Equal(x, Player.transform.position.x);
        Assert.Equal(time, Time.time);
        Tap(KeyCode.LeftArrow); // the arrow moved the menu's selection: back to Resume

        Run(0.2f);
        Tap(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
        Hold(KeyCode.RightArrow, 0.5f);
        // After resuming, half a second of walking must move the player more than a unit past
        // where it stood while paused.
        Assert.True(Player.transform.position.x > x + 1f);

        // Quit is the second item (Up wraps to it).
        Run(0.2f);
        Tap(KeyCode.Escape);
        Tap(KeyCode.UpArrow);
        Tap(KeyCode.Return);
        RunUntil(() => Engine.QuitRequested, 3f, "quit");
        AssertNoExceptions();
    }

    [Fact]
    public void WorldObjectsJob_WalkingRightReachesHintAndExpander()
    {
        LoadPlatform();
        var sign = Named("ExpanderSign").transform;
        // The sign starts at zero scale. Walking into the expander grows it to 1 within 0.8 s.
        Assert.Equal(Vector3.zero, sign.localScale);
        Run(1f);
        Hold(KeyCode.RightArrow, 1.4f);
        // The first entry gives triggerCount=1; CreaturesReactToThePlayer later expects 3 after
        // more entries.
        Assert.Contains("CricketTutorialActivated {triggerCount=1}", Log);
        Assert.True(Named("CricketSpeech").GetComponent<Canvas>().enabled);
        Run(0.8f);
        Assert.Equal(1f, sign.localScale.x, 2);
        AssertNoExceptions();
    }

    [Fact]
    public void JumpPadFanAndWater()
    {
        LoadPlatform();
        Run(1.2f);
        // Jump pad throws toward its target, with its sound.
        Put(-2.5f);
        Hold(KeyCode.LeftArrow, 0.25f);
        Step(2);
        // Above 8, which is well over the plain jump's speed of more than 4 checked elsewhere, so
        // the lift comes from the pad.
        Assert.True(Body.velocity.y > 8f, "jump pad");
        Assert.Contains("[Audio] Play Jumppad_One", Log);

        // Fan lifts the player while inside its column.
        Put(-9f);
        Run(1f);
        Assert.True(Player.transform.position.y > 1.5f, "fan lifts");
        Put(-20f);
        Run(0.5f);

        // Falling into the pond splashes with the splash's start speed set, ripples and floats the crate.
        var crate = Named("FloatingCrate").GetComponent<Rigidbody2D>();
        Assert.Equal(0.5f, crate.gravityScale);
        // Set directly rather than through Put, which would add the 0.5 offset and step three
        // frames; the fall toward the pond starts at once while RunUntil waits for the splash.
        Player.transform.position = new Vector3(-15f, 3f, 0f);
        Body.velocity = Vector2.zero;
        RunUntil(() => Log.Contains("[Audio] Play WaterSplash"), 2f, "splash");
        var splash = Object.FindObjectsOfType<ParticleSystem>().First(p => p.name.StartsWith("WaterSplash"));
        Assert.True(splash.isPlaying);
        // 1.1 and 0.65 times 1 + 2 sqrt(fall speed); the prefab's own start speed is a constant 5.
        float speedMultiplier = splash.main.startSpeed.constantMax / 1.1f;
        // Since 1 + 2√v > 3 only when v > 1, the first check needs a real fall. The second rules
        // out the prefab's constant 5. For example, a fall speed of 4 gives a multiplier of 5, a
        // max of 5.5 and a min of 3.25.
        Assert.True(speedMultiplier > 3f && speedMultiplier != 5f / 1.1f, "start speed follows the fall speed");
        Assert.Equal(0.65f * speedMultiplier, splash.main.startSpeed.constantMin, 3);
        // The player floats: InWater mutes the landing and steps, sets the animator's InWater
        // and lets it jump from the water.
        Assert.True(Player.Movement.InWater);
        // Split gives one more piece than there are matches, so an unchanged count after half a
        // second means no landing sound played while floating.
        var landings = Log.Split("Footsteps_Dirt_Landing").Length;
        Run(0.5f);
        Assert.Equal(landings, Log.Split("Footsteps_Dirt_Landing").Length);
        Assert.True(Player.GetComponent<Animator>().GetBool("InWater"));
        Tap(KeyCode.Space);
        Step(2);
        Assert.True(Body.velocity.y > 4f, "jumps from the water");
        // The surface points (even vertices of the water mesh) move off their rest height.
        var surface = Object.FindObjectsOfType<MeshFilter>().Where(f => f.mesh != null).SelectMany(f => f.mesh.vertices.Where((v, i) => i % 2 == 0));
        // The rest height is -0.6, so any even vertex more than 0.01 away from it shows a ripple.
        Assert.Contains(surface, v => Mathf.Abs(v.y + 0.6f) > 0.01f);
        AssertNoExceptions();
    }

    [Fact]
    public void MovingPlatformCarriesAndBridgeHolds()
    {
        LoadPlatform();
        Run(1.2f);
        var platform = Named("MovingPlatform").transform;
        Player.transform.position = platform.position + new Vector3(0f, 0.7f, 0f);
        Body.velocity = Vector2.zero;
        Step(10);
        // The offset is measured after ten settling steps. Equal offsets after 60 steps, compared
        // to whole units, mean the player moved with the platform.
        float offset = Player.transform.position.x - platform.position.x;
        float travelled = 0f;
        for (var i = 0; i < 60; i++)
        {
            float before = platform.position.x;
            Step();
            // Per-step distances are summed as absolute values, so a platform that goes and comes
            // back still shows that it travelled.
            travelled += Mathf.Abs(platform.position.x - before);
        }
        Assert.True(travelled > 1f, "platform moves");
        Assert.Equal(offset, Player.transform.position.x - platform.position.x, 0);
        Assert.True(Player.Movement.IsGrounded);

        // A to-and-fro platform started with the player on it moves off from where it stands and
        // carries the player at its own speed.
        var locked = Named("LockedPlatform").transform;
        Player.transform.position = locked.position + new Vector3(0f, 0.7f, 0f);
        Body.velocity = Vector2.zero;
        Step(10);
        offset = Player.transform.position.x - locked.position.x;
        locked.GetComponent<MoveToAndFro>().Activate();
        Run(1f);
        Assert.True(locked.position.x > -33.5f, "platform moves");
        Assert.Equal(offset, Player.transform.position.x - locked.position.x, 1);
        Assert.True(Player.Movement.IsGrounded);

        // Dropped on the bridge's middle: the planks hold the player up, as Log ground.
        Put(-42f, 1f);
        Run(1f);
        Assert.True(Player.Movement.IsGrounded);
        // Ending above -0.3 after a drop from y 1 onto the middle shows the planks did not give
        // way.
        Assert.True(Player.transform.position.y > -0.3f, "the bridge held");
        Assert.Contains("[Audio] Play Footsteps_Log_Landing", Log);
        Input.Press(KeyCode.LeftArrow);
        // Five hops 0.6 s apart, with Left held throughout, carry the player across to x < -47.
        for (var i = 0; i < 5; i++)
        {
            Tap(KeyCode.Space);
            Run(0.6f);
        }
        Input.Release(KeyCode.LeftArrow);
        Assert.True(Player.transform.position.x < -47f, "crossed the bridge");
        AssertNoExceptions();
    }

    [Fact]
    public void CreaturesReactToThePlayer()
    {
        LoadPlatform();
        Run(1.2f);
        var bees = Object.FindObjectsOfType<Follower>();
        Assert.Equal(5, bees.Length);
        var hive = Named("Beehive").transform;
        Put(24f);
        Run(0.5f);
        // At x 24, near the hive, all five bees switch their target to the player; four seconds
        // later every one has gone back to the hive.
        Assert.All(bees, b => Assert.Equal(Player.transform, b.Target));
        Run(4f);
        Assert.All(bees, b => Assert.Equal(hive, b.Target));

        var butterfly = Named("Butterfly").transform;
        Put(8f);
        Run(0.2f);
        Assert.NotNull(Named("ButterflyPath"));
        Run(15f);
        var restPoints = new[] { "RestAreaB", "RestAreaC" }.SelectMany(n => Named(n).GetComponentsInChildren<Transform>())
            .Select(t => (Vector2)t.position);
        // The butterfly must sit exactly on a rest point. GetComponentsInChildren includes each
        // rest area's own transform as well as its children's.
        Assert.Contains((Vector2)butterfly.position, restPoints);

        var lizard = Named("Lizard").transform;
        Put(11f);
        Run(1.5f);
        // The lizard has moved to x 13 after 1.5 s and to 17 after four more seconds.
        Assert.Equal(13f, lizard.position.x, 1);
        Run(4f);
        Assert.Equal(17f, lizard.position.x, 1);

        // Each entry gives a more explicit hint.
        var text = Named("CricketHint").GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
        for (var i = 0; i < 3; i++)
        {
            // Going to 3 and back to 0 leaves the cricket's area and enters it again. Three rounds
            // bring the count to 3 and show the third hint.
            Put(3f);
            Put(0f);
        }
        Assert.StartsWith("It goes A - D - S!", text.text);
        Assert.Contains("CricketTutorialActivated {triggerCount=3}", Log);

        // Expander shrinks back when the player leaves.
        var sign = Named("ExpanderSign").transform;
        Put(5f);
        Run(1f);
        Assert.Equal(1f, sign.localScale.x, 2);
        Put(8f);
        Run(0.6f);
        // Moving from 5 to 8 leaves the expander, and the sign shrinks from 1 back to 0 within 0.6
        // s.
        Assert.Equal(0f, sign.localScale.x, 2);
        AssertNoExceptions();
    }

    [Fact]
    public void ExitDoorStopsThePlayerAndParallaxFollowsCamera()
    {
        LoadPlatform();
        Run(1.2f);
        var background = Named("ParallaxBackground").transform;
        var camera = Find<Camera>().transform;
        float bgX = background.position.x, camX = camera.position.x;
        Put(-30f);
        Run(2f);
        // The background moves 0.8 times the camera's shift. For example, a camera moving -30
        // gives -24, which also passes the check below of more than 20 units.
        Assert.Equal(0.8f * (camera.position.x - camX), background.position.x - bgX, 1);
        Assert.True(background.position.x < bgX - 20f, "parallax moved");

        Put(-50f);
        // Walking left from -50 reaches the exit door, which takes away control and sets
        // WalkingOut.
        Hold(KeyCode.LeftArrow, 1.5f);
        Assert.False(Player.Movement.CanMove);
        Assert.True(Player.Animation.GetComponent<Animator>().GetBool("WalkingOut"));
        float x = Player.transform.position.x;
        Hold(KeyCode.RightArrow, 0.5f);
        // Allows the player to stay put or keep moving left, but Right must not move it right.
        Assert.True(Player.transform.position.x <= x, "the arrows no longer move the player");
        AssertNoExceptions();
    }

    [Fact]
    public void EffectsJob_PooledEffectsReturnAndSplashStarts()
    {
        LoadPlatform();
        Run(1.2f);
        // A jump puffs dust from the pool; the pool takes it back after its 0.7 s.
        Tap(KeyCode.Space);
        // Found right after the tap, before any step, so there must be exactly one dust puff.
        var dust = Object.FindObjectsOfType<Animator>().Where(a => a.name.StartsWith("Dust")).ToArray();
        Assert.Single(dust);
        Run(0.8f);
        Assert.False(dust[0].gameObject.activeSelf);
        // After 0.8 s, past its 0.7 s, the puff is inactive and back under the "Dust" pool object.
        Assert.Equal("Dust", dust[0].transform.parent.name);

        // Effects.StartEffect: a splash with start speeds from the speed, gone after 1.4 x duration.
        Effects.StartEffect(Effects.EffectType.Splash, new Vector3(2f, 1f, 0f), Quaternion.identity, false, 1f, 10f);
        // A parent of null picks the splash out from the pooled systems, which sit under their
        // pools.
        var splash = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.transform.parent == null);
        Assert.Equal(6.5f, splash.main.startSpeed.constantMin, 3);
        Assert.Equal(11f, splash.main.startSpeed.constantMax, 3);
        Assert.Equal(0.9f, splash.main.startLifetime.constantMax, 3);
        Run(1.5f);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(splash == null);

        // A persistent splash is kept in its scene and made again in the next.
        Effects.StartEffect(Effects.EffectType.Splash, Vector3.zero, Quaternion.identity, true, 1f, 10f);
        LoadPlatform();
        Effects.StartEffect(Effects.EffectType.Splash, Vector3.zero, Quaternion.identity, true, 1f, 10f);
        // Single requires exactly one root particle system after the reload and the second call.
        Assert.True(Object.FindObjectsOfType<ParticleSystem>().Single(p => p.transform.parent == null).isPlaying);
        AssertNoExceptions();
    }

    [Fact]
    public void TimedAndParticleDisablesReturnToTheirPool()
    {
        LoadPlatform();
        var timed = new GameObject("Timed");
        timed.AddComponent<TimedDisable>().DisableTime = 0.5f;
        var particles = new GameObject("Burst");
        var system = particles.AddComponent<ParticleSystem>();
        var main = system.main;
        main.loop = false;
        main.duration = 0.2f;
        main.startLifetime = 0.3f;
        // Duration 0.2 plus lifetime 0.3 gives about 0.5 s, the same as the timed object, so both
        // fit the checks below.
        particles.AddComponent<ParticleSystemDisable>();
        var holder = new GameObject("Elsewhere").transform;
        foreach (var template in new[] { timed, particles })
        {
            template.SetActive(false);
            var pool = EZObjectPool.CreateObjectPool(template, template.name + "Pool", 1, false, true, false);
            Assert.True(pool.TryGetNextObject(Vector3.zero, Quaternion.identity, out var copy));
            // Moved under another parent, so finding it under pool.transform later shows that the
            // pool took it back.
            copy.transform.SetParent(holder);
            Run(0.4f);
            Assert.True(copy.activeSelf);
            Run(0.3f);
            // Active at 0.4 s and inactive at 0.7 s, around the 0.5 s point where both should turn
            // off.
            Assert.False(copy.activeSelf);
            Assert.Equal(pool.transform, copy.transform.parent);
        }
        AssertNoExceptions();
    }

    [Fact]
    public void TiledMapPartsJob()
    {
        LoadPlatform();
        var tile = Named("AnimatedTile").GetComponent<MeshRenderer>();
        var shown = new System.Collections.Generic.List<bool>();
        for (var i = 0; i < 12; i++)
        {
            Run(0.1f);
            shown.Add(tile.enabled);
        }
        // Sampled at 0.18, 0.28, ... s of its 1 s cycle: shown from 0.25 s to 0.75 s, then again.
        Assert.Equal(new[] { false, true, true, true, true, true, false, false, false, false, false, true }, shown);

        var block = new MaterialPropertyBlock();
        Named("FadedTile").GetComponent<MeshRenderer>().GetPropertyBlock(block);
        // Read from the renderer's property block, so the 0.5 alpha is set per renderer and not on
        // a shared material.
        Assert.Equal(0.5f, block.GetColor("_Color").a);

        // A map import left in a scene reports itself every frame; no scene holds one.
        Assert.Null(Find<ImportBehaviour>());
        var badImport = Named("TileMap").AddComponent<ImportBehaviour>();
        badImport.Tiled2UnityXmlPath = "Tiled2Unity/platform_demo.tiled2unity.xml";
        Step(2);
        // Split minus 1 counts the matches. Two reports after two steps means one report each
        // frame.
        Assert.Equal(2, Log.Split("Error: ImportBehaviour based on 'Tiled2Unity/platform_demo.tiled2unity.xml' left in scene").Length - 1);
    }
}
