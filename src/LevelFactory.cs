/*
 * Loads the level JSON from Resources on Start and builds a table of obstacle groups per
 * benchmark, filling moneyMaker.benchmarks in file order as it goes. Whenever moneyMaker raises
 * AddGroupAction, SpawnContainer pulls a pooled container and records the benchmark and group
 * index on its ObstacleContainer. CreateElements then spawns that group's obstacles one after
 * another through PoolBoss, waiting SPAWN_TIME after each. The obstacles are parented to the
 * container and listed in its Prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using SimpleJSON;
using System.Linq;
using System;
using System.Globalization;


public class LevelFactory : MonoBehaviour
{
    /// <summary>
    /// Keyed by the bench value as a string. Each value is a list of groups, and each group is a
    /// list of single-entry dictionaries that map a kind to its list of [position, rotation] vector
    /// pairs. Because the field is static, every LevelFactory shares it, and it is replaced
    /// whenever one runs Start.
    /// </summary>
    public static Dictionary<string, List<List<IDictionary>>> benchmarkDictionary;
    private Dictionary<string, string> blahDict;
    /// <summary>
    /// GetOBject indexes this array by obstacle kind, so it must hold fourteen prefabs in that
    /// order.
    /// </summary>
    public Transform[] prefabs;
    public MovingObstacleLayerTEST moneyMaker;
    public Transform obsContainerPrefab;
    Transform obs;
    public string levelDesignJson = "Le.json";

    public static Action RespondAction = () => { };
    /// <summary>
    /// Delay in seconds after each spawned obstacle, so a group of 20 obstacles takes at least 0.2
    /// seconds to appear in full.
    /// </summary>
    public static float SPAWN_TIME = 0.01f;
    void Start ()
    {
        benchmarkDictionary = new Dictionary<string, List<List<IDictionary>>>();
        TextAsset levelAsset = (TextAsset)Resources.Load("Level", typeof(TextAsset));
        ParseData(levelAsset.text);
        moneyMaker.AddGroupAction += CreateContainer;
    }



    void ParseData(string json)
    {
        var jsonNode = JSON.Parse(json);
        var elementsArray = jsonNode["elements"].AsArray;
        Util.Log("Parsing Level Json:");
        foreach (var element in elementsArray)
        {
            // "bench" is used both as the string key here and as an int in benchmarks, which
            // SpawnContainer turns back into a string. A bench of "05" would therefore be stored
            // under "05" but looked up as "5". A repeated bench name makes Dictionary.Add throw.
            var elementNode = JSONNode.Parse(element.ToString());
      
            List<List<IDictionary>> groups = PopulateGroupsDictionary(elementNode["groups"]);
            benchmarkDictionary.Add(elementNode["bench"], groups);
            moneyMaker.benchmarks.Add(elementNode["bench"].AsInt);

            
        }

        Util.Log("------- LEVEL DATA PARSED -------");
    }

    List<List<IDictionary>> PopulateGroupsDictionary(JSONNode jsonNode)
    {
        List<List<IDictionary>> groupsList = new List<List<IDictionary>>();

        // The group's index in the returned list matches its position in the JSON array, and
        // ObstacleContainer.Groupindex records that index.
        var groupsArray = JSONNode.Parse(jsonNode.ToString()).AsArray;
        for (int i = 0; i < groupsArray.Count; i++)
        {
            List<IDictionary> dict = new List<IDictionary>();

            var group = JSONNode.Parse(groupsArray[i].ToString());

            // ParseElement returns an empty dictionary when the array has no entries, and the
            // Count check keeps such kinds out of the group.
            var elements = group["Mine"].AsArray;
            var node = ParseElement("Mine", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }

            elements = group["Coin"].AsArray;
            node = ParseElement("Coin", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["Laser"].AsArray;
            node = ParseElement("Laser", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["Iceberg"].AsArray;
            node = ParseElement("Iceberg", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["Rock"].AsArray;
            node = ParseElement("Rock", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["Engine"].AsArray;
            node = ParseElement("Engine", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["RibCage"].AsArray;
            node = ParseElement("RibCage", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["MineChain"].AsArray;
            node = ParseElement("MineChain", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["HindgeMine"].AsArray;
            node = ParseElement("HindgeMine", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["LaserBeamSmall"].AsArray;
            node = ParseElement("LaserBeamSmall", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["LaserBeamMedium"].AsArray;
            node = ParseElement("LaserBeamMedium", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["LaserBeamBig"].AsArray;
            node = ParseElement("LaserBeamBig", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["SubmarineWreck"].AsArray;
            node = ParseElement("SubmarineWreck", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }
            elements = group["AnglerHitZone"].AsArray;
            node = ParseElement("AnglerHitZone", elements);
            if (node.Count >= 1)
            {
                dict.Add(node);
            }

            groupsList.Add(dict);
        }

        return groupsList;
    }

    Dictionary<string, IList> ParseElement(string key, JSONArray element)
    {
        Dictionary<string, IList> dict = new Dictionary<string, IList>();

        List<IList> pairs = new List<IList>();
        for (int i = 0; i < element.Count; i++)
        {
            // Values are stored in the file as strings and parsed here with the invariant culture.
            // A malformed value makes float.Parse throw and stops loading.
            var entryNode = JSONNode.Parse(element[i].ToString());
            JSONClass entry = entryNode.AsObject;

            // The pair's first vector is the local position with z set to 0; its second is the Euler
            // rotation with x set to 0.
            List<Vector3> pair = new List<Vector3>
            {
                new Vector3(float.Parse(entry["x"].Value, CultureInfo.InvariantCulture), float.Parse(entry["y"].Value, CultureInfo.InvariantCulture), 0),
                new Vector3(0, float.Parse(entry["rotY"].Value, CultureInfo.InvariantCulture), float.Parse(entry["rotZ"].Value, CultureInfo.InvariantCulture))
            };

            pairs.Add(pair);
        }

        // Only a non-empty kind gets a key, so the returned dictionary holds either one entry or
        // none.
        if (pairs.Count >= 1)
        {
            dict.Add(key, pairs);
        }
        else
        {
            pairs = null;
        }
        return dict;
    }


    void CreateContainer()
    {
        StartCoroutine(SpawnContainer());
    }

    IEnumerator SpawnContainer()
    {

        // Picks a random group of the current benchmark: _benchmarkIndex selects an int from
        // benchmarks, and its string form is the table key. With 4 groups, rnd is 0 to 3.
        int rnd = UnityEngine.Random.Range(0, benchmarkDictionary[moneyMaker.benchmarks[moneyMaker._benchmarkIndex].ToString()].Count);
        // The container is registered as active before any of its obstacles exist, so they appear
        // over the following frames.
        obs = PoolBoss.Spawn(obsContainerPrefab, Vector3.zero, Quaternion.identity, moneyMaker.transform);
        obs.localPosition = new Vector3(moneyMaker.startAt, 0, 0);
        obs.GetComponent<ObstacleContainer>().BenchmarkIndex = moneyMaker._benchmarkIndex;
        obs.GetComponent<ObstacleContainer>().Groupindex = rnd;
        moneyMaker.AddToActive(obs);

        yield return StartCoroutine(CreateElements(benchmarkDictionary[moneyMaker.benchmarks[moneyMaker._benchmarkIndex].ToString()][rnd], obs));
    }

    IEnumerator CreateElements(IList group, Transform parentTransform)
    {
        for (int i = 0; i < group.Count; i++)
        {

            // Each entry is one kind's single-entry dictionary, so obstacles spawn kind by kind in
            // the order PopulateGroupsDictionary added them.
            foreach (var node in (Dictionary<string, IList>)group[i])
            {
                for (int x = 0; x < node.Value.Count; x++)
                {
                    yield return StartCoroutine(SpawnTransform(node.Key, (List<Vector3>)node.Value[x], parentTransform));
                }
            }
        }
    }

    IEnumerator SpawnTransform(string key, List<Vector3> list, Transform parentTransform)
    {
        // The obstacle is spawned at the origin and then moved, because the stored values are
        // local to the container and are applied after parenting.
        Transform go = PoolBoss.Spawn(GetOBject(key), Vector3.zero, Quaternion.identity, parentTransform);
        parentTransform.GetComponent<ObstacleContainer>().Prefabs.Add(go);
        go.localPosition = list[0];
        go.localEulerAngles = list[1];
        yield return new WaitForSeconds(SPAWN_TIME);
        go = null;
    }

    Transform GetOBject(string type)
    {
        // Each kind string must match the tags JSONLevelCreator writes; an unknown kind returns
        // null.
        switch (type)
        {
            case "Mine":
                return prefabs[0];
            case "Coin":
                return prefabs[1];
            case "Rock":
                return prefabs[2];
            case "Iceberg":
                return prefabs[3];
            case "Engine":
                return prefabs[4];
            case "RibCage":
                return prefabs[5];
            case "MineChain":
                return prefabs[6];
            case "Laser":
                return prefabs[7];
            case "HindgeMine":
                return prefabs[8];
            case "LaserBeamSmall":
                return prefabs[9];
            case "LaserBeamMedium":
                return prefabs[10];
            case "LaserBeamBig":
                return prefabs[11];
            case "SubmarineWreck":
                return prefabs[12];
            case "AnglerHitZone":
                return prefabs[13];
            default:
                return null;
        }
    }
}
