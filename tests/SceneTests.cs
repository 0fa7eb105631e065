/*
 * xUnit tests that rebuild the example scene for each test and drive the mechanism through the
 * PortManager's actuator and sensor IDs, checking poses, velocities, texture scroll, sensor flags,
 * logged messages, HTTP posts and frame-rate settings. The constructor clears the host's shared
 * scene and builds a new one, and each test plays it itself, so some tests first change fields or
 * the scene for Awake and Start to see. Example.Wait advances whole frames in real time, and Log
 * captures what Debug messages print.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// One engine per process: the scene and its clock are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneTests
{
    private readonly GameObject punch;
    private readonly GameObject box;
    private readonly Renderer conveyor;
    private readonly GameObject controller;
    private readonly Mechanism mechanism;
    private readonly PortManager ports;

    public SceneTests()
    {
        // Empties the shared object and coroutine lists and clears isPlaying, so components of
        // earlier tests are neither found nor stepped.
        Host.Clear();
        (punch, box, conveyor, controller) = Example.BuildScene();
        mechanism = controller.GetComponent<Mechanism>();
        ports = controller.GetComponent<PortManager>();
    }

    /// <summary>
    /// Debug messages go to Console.Out in the stub, so capturing it shows what they log; finally
    /// puts standard output back even if action throws.
    /// </summary>
    private static string Log(Action action)
    {
        StringWriter log = new StringWriter();
        TextWriter standardOutput = Console.Out;
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(standardOutput);
        }
        return log.ToString();
    }

    [Fact]
    public void PunchMovesDownAndUpAndEitherFalseStopsIt()
    {
        Host.Play();
        // Each step: a command, then where the punch stands after the wait.
        foreach ((string actuator, bool value, float seconds, double height) in new[] { ("Q1_4", true, 0.1f, 1.9), ("Q1_5", false, 0.1f, 1.9), ("Q1_5", true, 0.2f, 2.1), ("Q1_4", false, 0.1f, 2.1) })
        {
            ports.SetActuatorValue(actuator, value);
            Example.Wait(seconds);
            // From y = 2, six frames with Q1_4 give 1.9, one unit a second down; 0.2 s of Q1_5
            // takes it from 1.9 to 2.1, and each false leaves it where it stands.
            Assert.Equal(height, punch.transform.position.y, 3);
        }
    }

    [Fact]
    public void ConveyorPushesTheBoxOnlyOnTheBeltAndScrollsItsTexture()
    {
        Host.Play();
        Rigidbody body = box.GetComponent<Rigidbody>();
        ports.SetActuatorValue("Q1_6", true);
        Example.Wait(0.5f);
        // From x = -1 the wait's 30 steps move the box to -0.5, one unit a second; the offset
        // checked next counts 31 frames, one more than the steps.
        Assert.Equal(-0.5, box.transform.position.x, 3);
        // Right scrolls the texture down V, left up, by speed x 0.165 a second.
        Assert.Equal(-0.165 * 31 / 60, conveyor.material.mainTextureOffset.y, 1e-4);
        ports.SetActuatorValue("Q1_7", true);
        Example.Wait(0.25f);
        Assert.Equal(-0.75, box.transform.position.x, 3);
        // Moving left for 15 steps takes x from -0.5 to -0.75, while the offset rises by 16
        // frames' worth, from 31/60 to 15/60 of -0.165.
        Assert.Equal(-0.165 * 15 / 60, conveyor.material.mainTextureOffset.y, 1e-4);

        // A stop clears the horizontal speed only.
        body.linearVelocity = new Vector3(-1f, -0.5f, 0f);
        ports.SetActuatorValue("Q1_6", false);
        Assert.Equal(new Vector3(0f, -0.5f, 0f), body.linearVelocity);

        ports.SetActuatorValue("Q1_6", true);
        body.position = new Vector3(5f, 0.6f, 0f);
        body.linearVelocity = Vector3.zero;
        Example.Wait(0.1f);
        // x = 5 is past the belt's right end at 2, so with Q1_6 still on the box gains no speed
        // and stays put.
        Assert.Equal(new Vector3(5f, 0.6f, 0f), box.transform.position);
    }

    [Fact]
    public void SupportAreaLiesJustUnderTheBoxWithinItsFootprint()
    {
        Host.Play();
        Rigidbody body = box.GetComponent<Rigidbody>();
        (Vector3 start, bool pushed)[] cases =
        {
            (new Vector3(0f, 0.614f, 0f), true),
            (new Vector3(0f, 0.62f, 0f), false),
            (new Vector3(2.47f, 0.6f, 0f), true),
            (new Vector3(2.48f, 0.6f, 0f), false),
        };
        // The pairs straddle the limits of CheckBox's strict overlap for the area the gizmo test
        // draws, 0.95 × 0.02 × 0.95 centred 0.505 below the box: it meets the belt while y - 0.505
        // < 0.1 + 0.01, that is y < 0.615, and while |x| < 2 + 0.475 = 2.475.
        foreach ((Vector3 start, bool pushed) in cases)
        {
            body.position = start;
            body.linearVelocity = Vector3.zero;
            ports.SetActuatorValue("Q1_7", true);
            Assert.Equal(pushed, body.linearVelocity.x < 0f);
        }
    }

    [Fact]
    public void AScaledBoxRestingOnTheBeltIsPushed()
    {
        // Height 2 centred at 1.1 puts the bottom face at 0.1, on the belt's top; the scale is set
        // before Play.
        box.transform.localScale = new Vector3(1f, 2f, 1f);
        box.transform.position = new Vector3(-1f, 1.1f, 0f);
        Host.Play();
        ports.SetActuatorValue("Q1_6", true);
        Assert.True(box.GetComponent<Rigidbody>().linearVelocity.x > 0f);
    }

    [Fact]
    public void SensorsSetTheFlagsAndReadBack()
    {
        Host.Play();
        ports.SetSensorValue("I0_1", true);
        ports.SetSensorValue("I0_4", true);
        Assert.True(mechanism.IsPunchDownSensorActive && mechanism.IsConveyorLeftSensorActive);
        Assert.False(mechanism.IsPunchUpSensorActive || mechanism.IsConveyorRightSensorActive);
        Assert.True(ports.GetSensorValue("I0_1"));
        Assert.False(ports.GetSensorValue("I0_2"));
        ports.SetSensorValue("I0_1", false);
        Assert.False(mechanism.IsPunchDownSensorActive || ports.GetSensorValue("I0_1"));

        // I9 is unknown to both the port manager and the mechanism, and each logs its own warning.
        string log = Log(() => ports.SetSensorValue("I9", true));
        Assert.Contains("Warning: Sensor not found: I9", log);
        Assert.Contains("Warning: [Mechanism] ID de sensor desconhecido: 'I9'", log);
        Assert.False(ports.GetSensorValue("I9"));
    }

    [Fact]
    public void ResetPutsThePosesBackAndRestoresInterpolationAfterOnePhysicsStep()
    {
        Host.Play();
        ports.SetActuatorValue("Q1_4", true);
        ports.SetActuatorValue("Q1_6", true);
        Example.Wait(0.1f);
        mechanism.ResetMechanismState();
        Assert.Equal(new Vector3(0f, 2f, 0f), punch.transform.position);
        Assert.Equal(new Vector3(-1f, 0.6f, 0f), box.transform.position);
        Assert.Equal(RigidbodyInterpolation.None, box.GetComponent<Rigidbody>().interpolation);
        Host.Step();
        Assert.Equal(new Vector3(-1f, 0.6f, 0f), box.transform.position);
        Assert.Equal(RigidbodyInterpolation.Interpolate, box.GetComponent<Rigidbody>().interpolation);

        // Two resets in one frame still restore the interpolation set in the scene.
        mechanism.ResetMechanismState();
        mechanism.ResetMechanismState();
        Host.Step();
        Assert.Equal(RigidbodyInterpolation.Interpolate, box.GetComponent<Rigidbody>().interpolation);
    }

    [Fact]
    public void WithNoPunchAwakeLogsErrorsAndQ1_4LogsInsteadOfThrowing()
    {
        // Set before Play, so Awake finds no punch; the later Q1_4 is expected to log, not throw.
        Host.SetField(mechanism, "punch", null);
        Assert.Contains("Error: [Mechanism] ERRO: GameObject do Punch não atribuído!", Log(Host.Play));
        Assert.Contains("Error: [Mechanism] ERRO: Rigidbody do Punch nulo", Log(() => ports.SetActuatorValue("Q1_4", true)));
    }

    private static HttpListener ListenAsTheDevice()
    {
        HttpListener device = new HttpListener();
        device.Prefixes.Add("http://127.0.0.1:80/skills/");
        device.Start();
        return device;
    }

    [Fact]
    public async Task CommandsArePostedToTheDeviceInOrder()
    {
        using HttpListener device = ListenAsTheDevice();
        Host.Play();
        List<string> skills = new List<string>();
        foreach ((string actuator, bool value) in new[] { ("Q1_4", true), ("Q1_4", false), ("Q1_6", true), ("Q1_7", false) })
        {
            ports.SetActuatorValue(actuator, value);
            // Each command waits up to 5 s for its own request, so the list keeps post order;
            // Close answers with the default status 200.
            HttpListenerContext context = await device.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(5));
            skills.Add(context.Request.HttpMethod + " " + context.Request.QueryString["skill"]);
            context.Response.Close();
        }
        Assert.Equal(new[] { "POST down", "POST stop_punch", "POST right", "POST stop_conveyor" }, skills);
        Assert.DoesNotContain("Erro", Log(() => Example.Wait(0.2f)));
    }

    [Fact]
    public void AFailedPostIsLogged()
    {
        Host.Play();
        // Nothing listens on port 80 here, so the post fails to connect; two seconds of frames let
        // the failure be noticed and logged.
        string log = Log(() =>
        {
            ports.SetActuatorValue("Q1_4", true);
            Example.Wait(2f);
        });
        Assert.Contains("Error: Erro: ", log);
    }

    [Fact]
    public async Task WithTheToggleOffNothingIsPosted()
    {
        using HttpListener device = ListenAsTheDevice();
        Host.SetField(mechanism, "enviarPostsHttpControladoPelaUI", false);
        Host.Play();
        ports.SetActuatorValue("Q1_4", true);
        Task<HttpListenerContext> request = device.GetContextAsync();
        Assert.NotSame(request, await Task.WhenAny(request, Task.Delay(500)));
    }

    [Fact]
    public void WithTheToggleOnAndNoHttpPostManagerStartWarns()
    {
        // Empties the scene the constructor built, so this mechanism is alone, with no
        // HTTPPostManager anywhere.
        Host.Clear();
        Mechanism alone = new GameObject("Mechanism").AddComponent<Mechanism>();
        Host.SetField(alone, "enviarPostsHttpControladoPelaUI", true);
        Assert.Contains("HTTPPostManager não foi encontrado na cena", Log(Host.Play));
    }

    [Fact]
    public void PlayCapsTheFrameRateAndInspectorEditsApplyOnlyDuringPlay()
    {
        FPSLimiter limiter = controller.GetComponent<FPSLimiter>();
        QualitySettings.vSyncCount = 1;
        int before = Application.targetFrameRate;
        // Before Play an edit to targetFPS leaves the frame rate alone; from Play on, 30 is
        // applied with VSync off.
        Host.SetField(limiter, "targetFPS", before + 7);
        Assert.Equal(before, Application.targetFrameRate);
        Host.SetField(limiter, "targetFPS", 30);
        Host.Play();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Stopwatch frame = Stopwatch.StartNew();
        Host.Step();
        // At 30 fps with VSync off, deltaTime is 1/30 s and Step sleeps out the rest; the 2 ms
        // allows for sleep timing.
        Assert.InRange(frame.Elapsed.TotalSeconds, 1.0 / 30 - 0.002, 1.0);
        Host.SetField(limiter, "targetFPS", 20);
        Assert.Equal(20, Application.targetFrameRate);
    }

    [Fact]
    public void SetTargetFPSTurnsVSyncOnOrOff()
    {
        FPSLimiter limiter = controller.GetComponent<FPSLimiter>();
        Host.Play();
        limiter.SetTargetFPS(120, true);
        Assert.Equal((120, 1), (Application.targetFrameRate, QualitySettings.vSyncCount));
        limiter.SetTargetFPS(45, false);
        Assert.Equal((45, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
    }

    [Fact]
    public void SelectingTheMechanismDrawsTheSupportAreaUnderTheBox()
    {
        Host.Play();
        // The box centre 0.6 less 0.505 gives 0.095, just under the bottom face at 0.1; the area
        // is narrower than the unit box and drawn in Color.yellow.
        Assert.Contains("Gizmos.DrawWireCube center (-1.000, 0.095, 0.000) size (0.950, 0.020, 0.950) color RGBA(1.000, 0.922, 0.016, 1.000)", Log(() => Host.Select(controller)));
    }
}
