using System.IO;
using UnityEngine;
using Xunit;

public class PlayerMovementTests : SceneTest
{
    static StringWriter sw = new StringWriter();
    static void Log(FirstPersonCharacter p, string tag = "")
    {
        sw.WriteLine($"{tag} {Time.time:F2} pos={p.transform.position} v={p.rbody.velocity} prone={p.IsProne()} rot={p.transform.eulerAngles} cam={p.ref_camera.transform.parent.localRotation.eulerAngles} h={p.GetComponent<CapsuleCollider>().height} hp={p.Health}");
    }
    static void Dump(string n) { File.WriteAllText("/tmp/pdbg/" + n + ".txt", sw.ToString()); sw = new StringWriter(); }

    [Fact]
    public void DebugAim()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        Input.SetAxis("Mouse Y", -5);
        for (int i = 0; i < 30; i++) { StandIn.Step(); if (i % 3 == 0) Log(p, "down"); }
        Input.SetAxis("Mouse Y", 5);
        for (int i = 0; i < 60; i++) { StandIn.Step(); if (i % 3 == 0) Log(p, "up"); }
        Input.SetAxis("Mouse Y", 0);
        Input.SetAxis("Mouse X", 30);
        for (int i = 0; i < 15; i++) { StandIn.Step(); if (i % 3 == 0) Log(p, "yaw"); }
        Dump("aim");
    }

    [Fact]
    public void DebugJump()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        Log(p, "start");
        Press("Jump"); Log(p, "j1");
        for (int i = 0; i < 12; i++) { StandIn.Step(); Log(p, "air"); }
        Press("Jump"); Log(p, "j2");
        for (int i = 0; i < 6; i++) { StandIn.Step(); Log(p, "air"); }
        Press("Jump"); Log(p, "j3");
        for (int i = 0; i < 120; i++) { StandIn.Step(); if (i % 6 == 0) Log(p, "air"); }
        Press("Jump"); Log(p, "j4");
        for (int i = 0; i < 12; i++) { StandIn.Step(); Log(p, "air"); }
        Press("Jump"); Log(p, "j5");
        for (int i = 0; i < 6; i++) { StandIn.Step(); Log(p, "air"); }
        Dump("jump");
    }

    [Fact]
    public void DebugLedge()
    {
        FirstPersonCharacter p = LoadMain();
        GameObject box = Make("Box", new Vector3(0, 0.6f, 1f), typeof(BoxCollider));
        box.GetComponent<BoxCollider>().size = new Vector3(2, 1.2f, 1);
        StandIn.Run(1);
        Log(p, "start");
        Press("Jump"); Log(p, "j1");
        for (int i = 0; i < 90; i++) { StandIn.Step(); if (i % 3 == 0) Log(p, "cl"); }
        Dump("ledge");
    }

    [Fact]
    public void DebugMisc()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        // dash right
        Input.SetAxis("MoveHorizontal", 1); Press("Run"); Input.SetAxis("MoveHorizontal", 0);
        for (int i = 0; i < 8; i++) { StandIn.Run(0.1f); Log(p, "dash"); }
        // dash into wall
        GameObject wall = Make("Wall", new Vector3(p.transform.position.x + 6, 1, 0), typeof(BoxCollider));
        wall.GetComponent<BoxCollider>().size = new Vector3(1, 4, 4);
        Input.SetAxis("MoveHorizontal", 1); Press("Run"); Input.SetAxis("MoveHorizontal", 0);
        for (int i = 0; i < 8; i++) { StandIn.Run(0.1f); Log(p, "dashwall"); }
        Object.Destroy(wall);
        // crouch
        Press("Crouch (toggle)"); Log(p, "crouchT");
        Press("Crouch (toggle)"); Log(p, "uncrouchT");
        Input.PressButton("Crouch (hold)"); StandIn.Run(0.2f); Log(p, "crouchH");
        GameObject ceiling = Make("Ceiling", p.transform.position + new Vector3(0, 2.1f, 0), typeof(BoxCollider));
        ceiling.GetComponent<BoxCollider>().size = new Vector3(3, 0.2f, 3);
        Input.ReleaseButton("Crouch (hold)"); StandIn.Run(0.2f); Log(p, "releaseUnderCeiling");
        Object.Destroy(ceiling); StandIn.Run(0.2f); Log(p, "ceilingGone");
        // knock over
        p.TakeDamage(61); StandIn.Step(); Log(p, "hit61");
        Press("Jump"); Log(p, "standup");
        for (int i = 0; i < 10; i++) { StandIn.Run(0.5f); Log(p, "standing"); }
        Dump("misc");
    }

    [Fact]
    public void DebugLadder()
    {
        FirstPersonCharacter p = LoadMain();
        GameObject ladder = Make("Ladder", new Vector3(0, 2, 0.5f), typeof(BoxCollider), typeof(Ladder));
        ladder.GetComponent<BoxCollider>().size = new Vector3(1, 4, 1);
        ladder.GetComponent<BoxCollider>().isTrigger = true;
        StandIn.Run(1); Log(p, "in");
        Input.SetAxis("MoveVertical", 1);
        for (int i = 0; i < 20; i++) { StandIn.Run(0.1f); Log(p, "climb"); }
        Input.SetAxis("MoveVertical", 0);
        for (int i = 0; i < 10; i++) { StandIn.Run(0.1f); Log(p, "rest"); }
        Dump("ladder");
    }

    [Fact]
    public void DebugGrabPlatformHealth()
    {
        FirstPersonCharacter p = LoadMain();
        StandIn.Run(1);
        Transform t = p.SetGrabbedmode(true, Character.GRABTYPE.STANDING); sw.WriteLine("grab " + (t != null) + " " + p.GetGrabSyncState());
        p.transform.position += Vector3.up * 3; StandIn.Step(); Log(p, "carried");
        t = p.SetGrabbedmode(false, Character.GRABTYPE.KNOCKOVER); sw.WriteLine("release " + (t != null) + " " + p.GetGrabSyncState());
        StandIn.Run(1); Log(p, "after");
        t = p.SetGrabbedmode(true, Character.GRABTYPE.PICKUP); sw.WriteLine("regrab " + (t != null));
        StandIn.Run(2.5f);
        t = p.SetGrabbedmode(true, Character.GRABTYPE.PICKUP); sw.WriteLine("regrab2 " + (t != null) + " prone " + p.IsProne());
        StandIn.Run(1); Press("Jump"); StandIn.Run(1); Log(p, "jumpWhileGrabbed");
        p.SetGrabbedmode(false, Character.GRABTYPE.KNOCKOVER); Press("Jump"); StandIn.Run(3); Log(p, "released");
        // health
        p.TakeDamage(20); StandIn.Step(); Log(p, "dmg");
        sw.WriteLine("hud " + GameManager.getInstance().rCanvasManager.transform.Find("Healthbar").GetComponent<UnityEngine.UI.Slider>().value);
        p.transform.position = new Vector3(0, 0, 0); p.transform.rotation = Quaternion.identity; StandIn.Run(0.5f);
        Press("Use"); StandIn.Step(); Log(p, "medkit"); sw.WriteLine("medkit " + (Object.FindObjectOfType<Medkit>() != null));
        p.TakeDamage(1000); StandIn.Step(); Log(p, "dead"); sw.WriteLine("gameover " + GameManager.bGameOver + " en " + p.enabled + " gun " + p.GetEquippedObject());
        Dump("grab");
    }

    [Fact]
    public void DebugPlatform()
    {
        FirstPersonCharacter p = LoadMain();
        GameObject platform = Make("Platform", new Vector3(0, 0.5f, 3), typeof(BoxCollider), typeof(ParentingTrigger));
        platform.GetComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        platform.GetComponent<BoxCollider>().isTrigger = true;
        StandIn.Run(1);
        Input.SetAxis("MoveVertical", 1); StandIn.Run(1.2f); Input.SetAxis("MoveVertical", 0); StandIn.Run(0.5f);
        Log(p, "on"); sw.WriteLine("parent " + p.transform.parent);
        platform.transform.position += new Vector3(2, 0, 0); StandIn.Step(); Log(p, "moved");
        Input.SetAxis("MoveVertical", -1); StandIn.Run(1.5f); Input.SetAxis("MoveVertical", 0);StandIn.Run(0.5f);
        Log(p, "off"); sw.WriteLine("parent " + p.transform.parent);
        Dump("platform");
    }
}
