/*
 * Turns a scene hierarchy into the level JSON that LevelFactory loads at runtime, and is run by
 * hand from the component's context menu in the editor. Each child of Container becomes one
 * benchmark element named after that child, each grandchild becomes one group, and each
 * great-grandchild becomes one obstacle whose tag picks the kind it is filed under. Every obstacle
 * is reduced to its local x and y position and its local y and z rotation, stored as strings. The
 * result replaces Assets/Resources/Level.json, and the component destroys its own GameObject on
 * Start so it takes no part in play.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class JSONLevelCreator : MonoBehaviour
{
    /// <summary>
    /// Root whose children are the benchmarks. Each child's name is written as "bench", and
    /// LevelFactory reads it back with AsInt, so names should be plain whole numbers such as "3".
    /// </summary>
    public Transform Container;
    int benchmarkIndex;
    void Start()
    {
        // Destrory this gameObject so it doesn't interfere with the game.
        Destroy(gameObject);
    }


    /// <summary>
    /// ContextMenu puts Do in the component's Inspector menu, and it works in edit mode, where
    /// Start has not run to destroy the object.
    /// </summary>
    [ContextMenu("CreateJson")]
    void Do()
    {
        JSONObject rootObject = new JSONObject();
        // levels array
        JSONObject elements = new JSONObject(JSONObject.Type.ARRAY);

        foreach (Transform elementContainer in Container)
        {
            JSONObject element = new JSONObject();
            JSONObject groups = new JSONObject(JSONObject.Type.ARRAY);
            element.AddField("bench", elementContainer.name);
            foreach (Transform group in elementContainer)
            {
                // One JSON object per group, keyed by obstacle kind. Every group is added, even
                // one with no recognised nodes, so a group's position in the array matches its
                // child order.
                JSONObject nodes = new JSONObject();

                Dictionary<string, List<Dictionary<string, string>>> nodesDictionary = new Dictionary<string, List<Dictionary<string, string>>>();
                List<Dictionary<string, string>> mines = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> coins = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> minechains = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> lasers = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> anglers = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> icebergs = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> rocks = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> SubmarineWrecks = new List<Dictionary<string, string>>();
				List<Dictionary<string, string>> hindgeMines = new List<Dictionary<string, string>>();
				List<Dictionary<string, string>> boostsmall = new List<Dictionary<string, string>>();
				List<Dictionary<string, string>> boostmedium = new List<Dictionary<string, string>>();
				List<Dictionary<string, string>> boostbig = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> engines = new List<Dictionary<string, string>>();
                List<Dictionary<string, string>> ribcages = new List<Dictionary<string, string>>();
                foreach (Transform node in group)
                {
                    // A fresh dictionary per node. The values are relative to the group transform,
                    // and LevelFactory applies them as local values under the container it spawns.
                    Dictionary<string, string> properties = new Dictionary<string, string>();

                    // Written in the invariant culture, which LevelFactory parses with, so the
                    // file reads the same on every device.
                    properties.Add("x", node.localPosition.x.ToString(CultureInfo.InvariantCulture));
                    properties.Add("y", node.localPosition.y.ToString(CultureInfo.InvariantCulture));
                    // localEulerAngles reports angles in the 0 to 360 range, so a z rotation shown
                    // as -90 in the Inspector is written as 270. The x rotation and the z position
                    // are not stored.
                    properties.Add("rotY", node.localEulerAngles.y.ToString(CultureInfo.InvariantCulture));
                    properties.Add("rotZ", node.localEulerAngles.z.ToString(CultureInfo.InvariantCulture));
                    // Tags must match these strings exactly. A node with any other tag, including
                    // Untagged, falls through without warning and is left out of the file.
                    switch (node.tag)
                    {
                        case "Mine":
                            mines.Add(properties);
							break;
                        case "Coin":
                            coins.Add(properties);
                            break;
                        case "Laser":
                            lasers.Add(properties);
                            break;
                        // The LaserBeam tags go into lists named boost*, but the key written below
                        // is the tag itself, and that key is what LevelFactory maps to a prefab.
                        case "LaserBeamSmall":
                            boostsmall.Add(properties);
                            break;
                        case "LaserBeamMedium":
                            boostmedium.Add(properties);
                            break;
                        case "LaserBeamBig":
                            boostbig.Add(properties);
                            break;
                        case "Iceberg":
                            icebergs.Add(properties);
                            break;
                        case "Rock":
                            rocks.Add(properties);
                            break;
                        case "Engine":
                            engines.Add(properties);
                            break;
                        case "RibCage":
                            ribcages.Add(properties);
                            break;
                        case "MineChain":
                            minechains.Add(properties);
                            break;
                        case "HindgeMine":
                            hindgeMines.Add(properties);
                            break;
                        case "AnglerHitZone":
                            anglers.Add(properties);
                            break;
                        case "SubmarineWreck":
                            SubmarineWrecks.Add(properties);
                            break;
                    }
                }
                // Only kinds with at least one node become keys. These key strings must stay
                // identical to the tags above and to the keys that PopulateGroupsDictionary and
                // GetOBject look up.
                if (lasers.Count >= 1)
                {
                    nodesDictionary.Add("Laser", lasers);
                }
                if (mines.Count >= 1)
                {
                    nodesDictionary.Add("Mine", mines);
                }
                if (coins.Count >= 1)
                {
                    nodesDictionary.Add("Coin", coins);
                }
                if (minechains.Count >= 1)
                {
                    nodesDictionary.Add("MineChain", minechains);
                }
                if (icebergs.Count >= 1)
                {
                    nodesDictionary.Add("Iceberg", icebergs);
                }
                if (rocks.Count >= 1)
                {
                    nodesDictionary.Add("Rock", rocks);
                }
                if (engines.Count >= 1)
                {
                    nodesDictionary.Add("Engine", engines);
                }
                if (ribcages.Count >= 1)
                {
                    nodesDictionary.Add("RibCage", ribcages);
                }
                if (hindgeMines.Count >= 1)
                {
                    nodesDictionary.Add("HindgeMine", hindgeMines);
                }
                if (boostsmall.Count >= 1)
                {
                    nodesDictionary.Add("LaserBeamSmall", boostsmall);
                }
                if (boostmedium.Count >= 1)
                {
                    nodesDictionary.Add("LaserBeamMedium", boostmedium);
                }
                if (boostbig.Count >= 1)
                {
                    nodesDictionary.Add("LaserBeamBig", boostbig);
                }
                if (anglers.Count >= 1)
                {
                    nodesDictionary.Add("AnglerHitZone", anglers);
                }
                if (SubmarineWrecks.Count >= 1)
                {
                    nodesDictionary.Add("SubmarineWreck", SubmarineWrecks);
                }
                // Converts each kind's list into a JSON array with one object per node, whose
                // fields are the four strings.
                foreach (KeyValuePair<string, List<Dictionary<string, string>>> nD in nodesDictionary)
                {
                    JSONObject nObject = new JSONObject(JSONObject.Type.ARRAY);

                    for (int j = 0; j < nD.Value.Count; j++)
                    {
                        JSONObject eJson = new JSONObject();
                        foreach (KeyValuePair<string, string> item in nD.Value[j])
                        {
                            eJson.AddField(item.Key, item.Value);
                        }
                        nObject.Add(eJson);
                    }
                    nodes.AddField(nD.Key, nObject);
                }

               
                groups.Add(nodes);
            }


            element.AddField("groups", groups);

            elements.Add(element);
        }

        rootObject.AddField("elements", elements);


        // In the editor the current directory is the project folder, so the file lands in
        // Assets/Resources, where Resources.Load("Level") finds it. This StreamWriter constructor
        // overwrites any existing file rather than appending to it.
        System.IO.StreamWriter sw = new System.IO.StreamWriter(Environment.CurrentDirectory + @"/Assets/Resources/Level.json");
        sw.WriteLine(rootObject.ToString());
        // Closing flushes the buffered text; without it the file could be left empty or cut short.
        sw.Close();
        Util.Log(" !!! JSON CREATED !!!");

    }
}
