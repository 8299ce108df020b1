/*
 * Spawns a pool of Raindrop children and releases them in a staggered loop until WeatherMaster
 * raises CloudsGoAway. Start may randomise maxDrops and reads the sorting layer, then Creatdrops
 * builds the pool over several frames. When that is done, Rain keeps setting each drop's rainTime
 * so it falls again, and StopRain ends the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MakeRainDrop : MonoBehaviour
{
    [Range(50, 200)]
    public int maxDrops = 150;
    public GameObject raindrop;
    GameObject[] raindrops;
    Raindrop[] raindrops_script;

    SpriteRenderer spriteR;
    int layer;

    public bool rainning = true;

    [Tooltip("雨量自由变动，范围100")]
    public bool randomRainAmount;
    void Start()
    {
        if (randomRainAmount)
        {
            // With maxDrops 150, the integer range gives 100 to 199, and the clamp keeps the
            // result within the 50 to 200 the slider allows.
            maxDrops = Mathf.Clamp(Random.Range(maxDrops - 50, maxDrops + 50),50,200);
        }

        spriteR=GetComponent<SpriteRenderer>();
        layer = spriteR.sortingLayerID;

        StartCoroutine(Creatdrops());
        // The handler stays subscribed for the object's whole life and is removed only in
        // OnDestroy.
        WeatherMaster.CloudsGoAway += StopRain;

    }

    private void OnDestroy()
    {
        WeatherMaster.CloudsGoAway -= StopRain;
    }
    // Update is called once per frame
    void Update()
    {

    }

    void StopRain()
    {
        rainning = false;
    }
    IEnumerator Creatdrops()
    {
        raindrops = new GameObject[maxDrops];
        raindrops_script = new Raindrop[maxDrops];
        for (int i = 0; i < maxDrops; i++)
        {
            raindrops[i] = Instantiate(raindrop, transform);
            raindrops_script[i] = raindrops[i].GetComponent<Raindrop>();
            raindrops_script[i].FitRaindrop(maxDrops, layer);
            // Yields on every tenth drop, starting with the first, so a large pool is instantiated
            // over several frames.
            if (i % 10 == 0) yield return null;
        }
        StartCoroutine(Rain());
    }

    IEnumerator Rain()
    {
        // Fewer drops mean a smaller speed and more waiting frames per drop, for example 150 / 50
        // = 3 and 60 / 50 = 1.
        int speed= Mathf.Clamp(maxDrops/50,1,4);
        while (rainning)
        {
            for (int i = 0; i < maxDrops; i++)
            {
                raindrops_script[i].rainTime = true;
                // With speed 1, every index passes the checks on this and the next three lines,
                // three frames per drop. With speed 3, remainder 0 waits one frame, remainder 1
                // waits one or two, and remainder 2 waits none.
                if (i % speed == 1) yield return null;
                if (i % speed == 0) yield return null;
                if (i % speed == 1 && Random.Range(0, 2) == 1) yield return null;
                if (speed <= 2) yield return null;
                if (speed == 1) yield return null;

                // After StopRain, the rest of the current pass slows to 0.05 s per drop.
                if (!rainning) yield return new WaitForSeconds(0.05f);

            }

            // Once rain has stopped, a last pass sets rainTime on each drop 0.1 s apart, then the
            // while loop ends.
            if (!rainning)
            {
                for (int i = 0; i < maxDrops; i++)
                {
                    raindrops_script[i].rainTime = true;
                    yield return new WaitForSeconds(0.1f);
                }
            }
            yield return null;
        }
    }

}
