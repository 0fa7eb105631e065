// The start: does the host's part that Unity plays. It builds the scene as a scene file would,
// plays it, and passes the PLC's signals in from standard input.
using System;
using System.Globalization;
using UnityEngine;

public static class Example
{
    /// <summary>
    /// Layer index of the belt; BuildScene turns it into the one-bit mask 1 &lt;&lt; 8 = 256, and
    /// the physics check matches a collider only when its layer's bit is set in the mask.
    /// </summary>
    public const int ConveyorLayer = 8;

    /// <summary>
    /// Creates punch, box, belt and controller and fills the mechanism's serialized fields through
    /// Host.SetField, which sends OnValidate after each write; callers build before Host.Play, so
    /// Awake and Start see the fields already set.
    /// </summary>
    public static (GameObject punch, GameObject box, Renderer conveyor, GameObject controller) BuildScene()
    {
        GameObject punch = new GameObject("Punch");
        punch.transform.position = new Vector3(0f, 2f, 0f);
        punch.AddComponent<Rigidbody>();

        GameObject box = new GameObject("Box");
        box.transform.position = new Vector3(-1f, 0.6f, 0f);
        box.AddComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
        box.AddComponent<BoxCollider>();

        // The belt's top face is where the unit box's bottom face rests.
        GameObject belt = new GameObject("Conveyor") { layer = ConveyorLayer };
        belt.transform.position = Vector3.zero;
        // A 4 × 0.2 × 1 box centred at the origin spans x from -2 to 2, so the box at x = -1
        // starts on the belt.
        belt.AddComponent<BoxCollider>().size = new Vector3(4f, 0.2f, 1f);
        Renderer conveyor = belt.AddComponent<Renderer>();
        conveyor.material = new Material { mainTexture = new Texture2D(1, 1) };

        GameObject controller = new GameObject("Mechanism");
        Mechanism mechanism = controller.AddComponent<Mechanism>();
        controller.AddComponent<PortManager>();
        HTTPPostManager httpPostManager = controller.AddComponent<HTTPPostManager>();
        controller.AddComponent<FPSLimiter>();
        Host.SetField(mechanism, "punch", punch);
        Host.SetField(mechanism, "box", box);
        Host.SetField(mechanism, "conveyorRenderer", conveyor);
        Host.SetField(mechanism, "conveyorSurfaceLayerMask", (LayerMask)(1 << ConveyorLayer));
        // This machine, never the device's address that the script names.
        Host.SetField(httpPostManager, "ipAddress", "127.0.0.1");
        Host.SetField(mechanism, "enviarPostsHttpControladoPelaUI", true);
        return (punch, box, conveyor, controller);
    }

    /// <summary>
    /// Runs whole frames at the current frame time, each sleeping out its real duration: 0.1 s at
    /// 60 fps rounds 6.0 to 6 steps, and anything under half a frame runs none.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (int frame = (int)MathF.Round(seconds / Time.deltaTime); frame > 0; frame--)
        {
            Host.Step();
        }
    }

    public static void Main()
    {
        (GameObject punch, GameObject box, Renderer conveyor, GameObject controller) = BuildScene();
        Mechanism mechanism = controller.GetComponent<Mechanism>();
        PortManager portManager = controller.GetComponent<PortManager>();
        FPSLimiter fpsLimiter = controller.GetComponent<FPSLimiter>();
        // Awake goes to every component before any Start; then commands are read until standard
        // input ends.
        Host.Play();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Repeated spaces give no empty words; a blank line gives none and skips the state
            // line too.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            switch (words[0])
            {
                case "reset":
                    mechanism.ResetMechanismState();
                    break;
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "fps":
                    // A third word of vsync passes true; any other third word, or none, passes
                    // false.
                    fpsLimiter.SetTargetFPS(int.Parse(words[1]), words.Length > 2 && words[2] == "vsync");
                    break;
                case "inspect":
                    // Writes an FPS limiter field by name and sends OnValidate: true or false set
                    // a bool, and anything else is read as an int, as in "inspect targetFPS 30".
                    Host.SetField(fpsLimiter, words[1], bool.TryParse(words[2], out bool flag) ? flag : int.Parse(words[2]));
                    break;
                case "select":
                    Host.Select(controller);
                    break;
                default:
                    // Any other first word is a port ID, a sensor when it starts with I; on its
                    // own it prints the value, and with a value only 1 sets it true.
                    bool isSensor = words[0].StartsWith("I");
                    if (words.Length == 1)
                    {
                        Console.WriteLine(words[0] + " = " + (isSensor ? portManager.GetSensorValue(words[0]) : portManager.GetActuatorValue(words[0])));
                    }
                    else if (isSensor)
                    {
                        portManager.SetSensorValue(words[0], words[1] == "1");
                    }
                    else
                    {
                        portManager.SetActuatorValue(words[0], words[1] == "1");
                    }
                    break;
            }
            // Printed after every non-blank command, so a wait shows where the bodies ended up.
            Console.WriteLine($"punch {punch.transform.position} box {box.transform.position} offset {conveyor.material.mainTextureOffset}"
                + $" down {mechanism.IsPunchDownSensorActive} up {mechanism.IsPunchUpSensorActive}"
                + $" right {mechanism.IsConveyorRightSensorActive} left {mechanism.IsConveyorLeftSensorActive}"
                + $" fps {Application.targetFrameRate} vsync {QualitySettings.vSyncCount}");
        }
    }
}
