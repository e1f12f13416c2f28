/*
 * Builds the visible star path and the nebulas around it. The path is 99 thin boxes that follow a
 * seeded curve forward from the current depth, with numbered placards every 50 units, and the
 * nebulas block turret line of sight. Build(z) is the entry point: it raises the money goal,
 * resets the three curve factors, rebuilds every box through GetPoint, and refreshes the nebulas
 * and the status panel. The curve and the nebulas are reseeded from Main.seed plus the 100-unit
 * band index, so returning to a depth recreates the same shapes. depth, boxes and nebulas are
 * static so that HasLOS, Status and Turret can read them without an instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using System.Linq;

public class StarPath : MonoBehaviour {
    /// <summary>
    /// Depth of the first path box, or -1 before any build; Build does nothing when asked for the
    /// depth it already shows.
    /// </summary>
    public static int depth = -1;
    /// <summary>
    /// One slot per path segment; the array length of 99 sets how many boxes BuildPathCube makes
    /// and how their thickness tapers.
    /// </summary>
    public static GameObject[] boxes = new GameObject[99];
    public static LinkedList<GameObject> nebulas = new LinkedList<GameObject>();
    /// <summary>
    /// Curve factors for the band holding depth (startFall), the next band (startRise) and the one
    /// after (endRise); GetPoint blends consecutive pairs.
    /// </summary>
    static Vector4 startFall;
    static Vector4 startRise;
    static Vector4 endRise;

    /// <summary>
    /// Units of depth per money goal and per placard.
    /// </summary>
    public const int goalD = 50;
    public const float magnitude = 3;
    public const float magMin = 2;
    public const float wild = 3;
    public const float xRatio = 1;
    const float tame = 20;

    /// <summary>
    /// Setting depth to -100 first makes Build(0) differ from the stored depth, so a new game
    /// always rebuilds even when depth was already 0.
    /// </summary>
    public void BuildNew() { depth = -100; Build(0); }

    public void Build(int z) {
        if (z != depth) {
            // The goal index is (z - 2) / goalD with integer division: z = 152 gives 3, so a move
            // from goal 1 adds 2 to moneyMax. Moving back never lowers it.
            if ((z - 2) / goalD > Main.moneyGoal) {
                int goalOld = Main.moneyGoal;
                Main.moneyGoal = (z - 2) / goalD;
                int newGoal = Main.moneyGoal - goalOld;
                Main.moneyMax += newGoal;
                // Only a new best goal triggers PrepSave.
                if (Main.moneyGoal > Main.moneyGoalMax) {
                    Main.moneyGoalMax = Main.moneyGoal;
                    Main.PrepSave();
                }
            }

            depth = z;
            Utility.DestroyChildren(transform);
            // Seeds come from the band index: z = 250 reseeds with Main.seed + 2, + 3 and + 4, so
            // a given depth always gives the same curve.
            startFall = GetRandomFactor(z);
            startRise = GetRandomFactor(z + 100);
            endRise = GetRandomFactor(z + 200);
            // The old boxes were destroyed above, and this fills boxes[0..98] again starting at
            // the new depth.
            for (int i = 0; i < boxes.Length; i++) { BuildPathCube(i); }
            SetNebulas(z);
            Main.slowStars.transform.localPosition = new Vector3(0, 0, z + 100);
            // Thresholds are in goal units through integer division: z = 4900 gives 98 and earns
            // the first medal.
            if (z / goalD >= 98) {
                Tutorial.RunTutorial(12);
                Achievements.SetAchievement(Achievement.ACH_MEDAL);
            }
            if (z / goalD >= 331) {
                Tutorial.RunTutorial(13);
                Achievements.SetAchievement(Achievement.ACH_SPORTSCAR);
            }
            if (z / goalD >= 998) {
                Tutorial.RunTutorial(14);
                Achievements.SetAchievement(Achievement.ACH_RETIREMENT);
            }
            Main.status.SetMessages();
        }
    }

    /// <summary>
    /// Drops nebulas outside the window around d, then fills four 100-unit bands starting one band
    /// below d. All four use centerZ = d + 100, so nebulas fade with distance from that point.
    /// </summary>
    void SetNebulas(int d) {
        RemoveNebulas(d);
        // Nebulas appear only once game time has passed the Virgo time.
        if (Main.gameTime > ZodiacPanel.zodiacTimes[Zodiac.Virgo]) {
            BuildNebulas(d - 100, d + 100);
            BuildNebulas(d, d + 100);
            BuildNebulas(d + 100, d + 100);
            BuildNebulas(d + 200, d + 100);
        }
    }

    public void HideAllNebulas() { foreach (GameObject n in nebulas) { n.SetActive(false); } }

    /// <summary>
    /// Keeps nebulas from one band below d's band to three bands above it: for d = 250 the base is
    /// 200, so a nebula with z below 100 or above 500 is removed.
    /// </summary>
    void RemoveNebulas(int d) {
        LinkedListNode<GameObject> node = nebulas.First;
        while (node != null) {
            LinkedListNode<GameObject> oldNode = node;
            // Moves ahead before the current node can be removed, so unlinking it does not cut the
            // walk short.
            node = node.Next;
            Vector3 pos = oldNode.Value.transform.localPosition;
            if (pos.z + 100 < (d / 100) * 100 || oldNode.Value.transform.localPosition.z > (d / 100) * 100 + 300) {
                // Unparenting takes the nebula out of its parent's children at once, because
                // Destroy only takes effect at the end of the frame.
                oldNode.Value.transform.parent = null;
                Destroy(oldNode.Value);
                nebulas.Remove(oldNode);
            }
        }
    }

    void BuildNebulas(int d, int centerZ) {
        // Reseeding with the band index makes each band give the same count and layout every time
        // it is rebuilt.
        Random.InitState(Main.seed + (d / 100));
        // The count is sqrt(ln x) with x = rand * band + 0.01. When x is below 1 the log is
        // negative and the result is NaN, which fails every comparison, so no nebula is made. A
        // count above 1 needs x > e, so bands 0 to 2 never get one; a count of 2.3 builds two.
        float nebulaCount = Mathf.Sqrt(Mathf.Log(Random.value * (d / 100) + 0.01f));
        if (nebulaCount > 1.5f) { Tutorial.RunTutorial(11); }
        while (nebulaCount > 1) {
            BuildNebula(d, centerZ);
            nebulaCount--;
        }
    }

    void BuildNebula(int d, int centerZ) {
        if (d / 100 < depth / 100 + 3) { Tutorial.RunTutorial(15); }

        // z, position and scale are taken from the reseeded sequence whether or not the nebula
        // exists, so a rebuilt band draws the same values and looks up its existing nebula by z
        // instead of making a duplicate.
        float z = (d / 100) * 100 + (Random.value * 100);
        // x spans -6.5 to 6.5 and y spans -5 to 5, since 10 / 2 is integer division; the scale on
        // both axes is 1 to 3.
        Vector3 localPosition = new Vector3(Random.value * 13 - (13 / 2f), Random.value * 10 - (10 / 2), z);
        Vector3 localScale = new Vector3(Random.value * 2 + 1, Random.value * 2 + 1, 1);
        GameObject nebula = null;
        foreach (GameObject n in nebulas) {
            Vector3 pos = n.transform.localPosition;
            // A match on z means this band was already built, so the existing nebula is only
            // recolored below.
            if (Mathf.Approximately(pos.z , z)) {
                nebula = n;
                break;
            }
        }

        if (nebula == null) {
            nebula = (GameObject)Instantiate(Resources.Load("Nebula"));
            nebula.transform.parent = Main.nebulas.transform;
            nebula.transform.localPosition = localPosition;
            nebula.transform.localScale = localScale;
            if (ZodiacPanel.zodiacTimes[Zodiac.Virgo] > Main.gameTime) { nebula.SetActive(false); }
            nebulas.AddLast(nebula);
        }

        // Opacity falls linearly with distance from centerZ. With centerZ = 350, z = 320 gives mul
        // 0.7 and alpha 0.14, and alpha reaches 0 at 100 units away.
        float mul = 1 - (Mathf.Abs(z - centerZ) / 100);
        Color color = new Color(Random.value + 0.25f, Random.value + 0.25f, Random.value + 0.25f, 0.2f * mul);
        ParticleSystem ps = nebula.GetComponent<ParticleSystem>();
        var main = ps.main;
        main.startColor = color;
        // startColor only affects newly emitted particles, so the live particles are copied out,
        // recolored and written back to change at once.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
        ps.GetParticles(particles);
        for (int i = 0; i < particles.Length; i++) {
            particles[i].startColor = color;
        }
        ps.SetParticles(particles, particles.Length);
    }

    /// <summary>
    /// Line of sight from t to e is blocked when an active nebula within 70 units of depth + 100
    /// holds the segment point nearest its center inside a box whose half-size is its x and y
    /// scale. A nebula at (0, 0) with scale (2, 1.5) blocks (-5, 1) to (5, 1), because the nearest
    /// point (0, 1) lies inside it.
    /// </summary>
    public static bool HasLOS(Vector2 t, Vector2 e) {
        foreach (GameObject n in nebulas) {
            if (n.activeSelf) {
                if (Mathf.Abs(n.transform.localPosition.z - (depth + 100)) < 70) {
                    Vector2 pos = n.transform.localPosition;
                    Vector2 size = n.transform.localScale;
                    Vector2 point = NearestPointOnSegment(t, e, pos);
                    if (point.x > pos.x - size.x && point.x < pos.x + size.x &&
                        point.y > pos.y - size.y && point.y < pos.y + size.y) {
                        return false;
                    } 
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Projects point onto the segment and clamps the projection to [0, length], so points beyond
    /// the segment map to its ends. If start equals end, Normalize leaves dir at zero and start is
    /// returned.
    /// </summary>
    public static Vector2 NearestPointOnSegment(Vector2 start, Vector2 end, Vector2 point) {
        var dir = (end - start);
        dir.Normalize();
        float t = Vector2.Dot(point - start, dir);
        t = Mathf.Max(0, t);
        t = Mathf.Min(t, Vector2.Distance(start, end));
        return start + dir * t;
    }

    /// <summary>
    /// The components are x amplitude 2 to 5 (times xRatio), x frequency, y amplitude 2 to 5 and y
    /// frequency. C# evaluates arguments left to right, so the order of draws, and so the result,
    /// is fixed for each seed.
    /// </summary>
    Vector4 GetRandomFactor(int d) {
        Random.InitState(Main.seed + (d / 100));
        return new Vector4(xRatio * (Random.value * wild + magMin), Doughnut(), Random.value * wild + magMin, Doughnut());
    }

    /// <summary>
    /// Returns a value in [-3, -1.5) or [1.5, 3), because the draw is pushed 0.5 away from zero and
    /// a curve frequency never nears zero. A draw of 0.7 becomes 0.2 + 0.5 = 0.7, times 3 = 2.1.
    /// </summary>
    float Doughnut() {
        var result = Random.value - 0.5f;
        result = result >= 0 ? result + 0.5f : result - 0.5f;
        return result * wild;
    }

    /// <summary>
    /// Box i spans GetPoint(depth + i) to GetPoint(depth + i + 1). Thickness tapers from 0.099 at i
    /// = 0 to 0.001 at i = 98, and alpha is i / 50, so the first boxes are faint and every box from
    /// i = 50 on is opaque.
    /// </summary>
    void BuildPathCube(int i) {
        int d = depth + i;
        Vector3 start = GetPoint(d);
        Vector3 end = GetPoint(d + 1);
        float size = (boxes.Length - i) / 1000f;

        // The y scale is half the segment length, and the box sits at the midpoint with its up
        // axis along the segment.
        Vector3 localScale = new Vector3(size, (end - start).magnitude / 2, size);
        Vector3 localPosition = start + (end - start) / 2;

        GameObject box = (GameObject)Instantiate(Resources.Load("Box"));
        box.transform.parent = transform;
        box.transform.localScale = localScale;
        box.transform.localPosition = localPosition;
        box.transform.up = (end - start);
        box.transform.gameObject.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, i / 50f);
        box.name = "Path" + i;
        boxes[i] = box;
        // Placards mark each multiple of goalD past 1 with d / goalD, so depth 150 shows 3.
        if (d > 1 && d % goalD == 0) {
            GameObject canvasObj = new GameObject("Placard");
            canvasObj.transform.parent = transform;
            canvasObj.transform.localPosition = box.transform.localPosition + new Vector3(0, 0, -2);
            canvasObj.transform.localScale = new Vector3(0.02f, 0.02f, 1);
            Canvas canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;

            GameObject textObj = new GameObject("SignPost");
            textObj.transform.SetParent(canvasObj.transform);
            textObj.transform.localPosition = Vector3.zero;
            textObj.transform.localScale = Vector3.one;
            Text text = textObj.AddComponent<Text>();
            text.color = Color.black;
            text.text = "" + (d / goalD); 
            text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            text.fontSize = 20;
            text.alignment = TextAnchor.MiddleCenter;

            // A second copy of the label, offset and in the default text color, forms a background
            // for the black text.
            GameObject textObjBG = new GameObject("SignPost");
            textObjBG.transform.parent = canvasObj.transform;
            textObjBG.transform.localPosition = new Vector3(1.5f, 1, 0.1f);
            textObjBG.transform.localScale = Vector3.one;
            Text textBG = textObjBG.AddComponent<Text>();
            textBG.text = "" + (d / goalD);
            textBG.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            textBG.fontSize = 20;
            textBG.alignment = TextAnchor.MiddleCenter;
        }
    }

    /// <summary>
    /// Blends two curves by the fraction through the current band: inside depth's band it goes from
    /// startFall to startRise, and in later bands from startRise to endRise. With depth 250, z =
    /// 260 uses startFall and startRise at 0.6, and z = 310 uses startRise and endRise at 0.1. At z
    /// = 300 both sides give the pure startRise curve, so the path has no jump.
    /// </summary>
    public Vector3 GetPoint(float z) {
        var a = startFall;
        var b = startRise;
        if ((int)z / 100 > depth / 100) {
            a = startRise;
            b = endRise;
        }
        float per = (z % 100) / 100;

        var x = a[0] * Mathf.Cos(a[1] * z / tame);
        var y = a[2] * Mathf.Sin(a[3] * z / tame);
        var posA = new Vector3(x, y, z);

        var x1 = b[0] * Mathf.Cos(b[1] * z / tame);
        var y1 = b[2] * Mathf.Sin(b[3] * z / tame);
        var posB = new Vector3(x1, y1, z);
        return (1.0f - per) * posA + per * posB;
    }

    /// <summary>
    /// Spins each box one degree per frame about its own up axis and skips empty slots.
    /// </summary>
    void Update() { foreach (GameObject box in boxes) { if (box != null) { box.transform.RotateAround(box.transform.localPosition, box.transform.up, 1); } } }
}
