/*
 * Swaps every live general car under the ENEMIES object for the limo prefab when the power-up
 * starts, and swaps them back when it ends. Both directions run through ReplaceCars. It pauses
 * spawning and traffic, and collects candidate cars into the shared enemyCars buffer. It then
 * plays staggered effects over the visible cars, spawns a replacement at each car's position and
 * tweens the visible pairs. After two seconds it returns the old cars to the pool. PrepareForGame
 * must have found the enemies parent before any swap, because FindEnemyCars reads it.
 */
using UnityEngine;
using System.Collections;

public class PULimoMania : PUObject
{
    public AudioSource activationSound;
    public GameObject screenEffect;
    public string limoPrefabName;

    private GameObject screenEffectInstance;
    private bool effectRunning;
    private GameObject enemiesParent;
    /// <summary>
    /// A reused buffer that FindEnemyCars fills from index 0. Only the first count entries it
    /// returns are current, and at most 100 cars are handled per swap.
    /// </summary>
    private EnemyCar[] enemyCars = new EnemyCar[100];

    private struct EnemyCar
    {
        public GameObject gameobject;
        public bool isVisible;
    }

    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        effectRunning = true;
    }

    public override IEnumerator PreActivatePowerup()
    {
        activationSound.Play();
        // A caller that yields on this waits through the whole swap, including the effects and the
        // two-second delay.
        yield return StartCoroutine(ChangeToLimo());
    }

    private IEnumerator ChangeToLimo()
    {
        yield return StartCoroutine(ReplaceCars(true, limoPrefabName));
    }

    private IEnumerator ChangeToNormal()
    {
        yield return StartCoroutine(ReplaceCars(false, string.Empty));
    }

    /// <summary>
    /// excludeLimo skips cars whose pool item type is already the limo. prefabName is passed
    /// unchanged to both spawners.
    /// </summary>
    private IEnumerator ReplaceCars(bool excludeLimo, string prefabName)
    {
        // Spawning and traffic stay stopped for the whole swap, including the wait below, and
        // resume only after the old cars are pooled.
        TASingleton<GeneralCarSpawner>.Instance.StopSpawning();
        TASingleton<TrafficManager>.Instance.haltTraffic = true;

        int totalEnemycars = FindEnemyCars(excludeLimo);
        // The effects finish before any car is replaced; with eight visible cars this adds 8 ×
        // 0.05 = 0.4 s.
        yield return StartCoroutine(SpawnEffects(totalEnemycars));

        for (int i = 0; i < totalEnemycars; i++)
        {
            Moveable moveable = enemyCars[i].gameobject.GetComponent<Moveable>();
            Vector3 pos = enemyCars[i].gameobject.transform.position;
            // Checked again because a car can die during the effect delay. A skipped car gets no
            // replacement but is still pooled in the loop below.
            if (moveable.IsDead())
                continue;

            GameObject newGO;
            // Obstacles and ordinary cars are rebuilt by their own spawners, and each spawner is
            // given the old Moveable.
            if (moveable.isObstacle)
                newGO = TASingleton<ObstacleSpawner>.Instance.TrySpawnObstacleOnly(pos, prefabName, moveable);
            else
                newGO = TASingleton<GeneralCarSpawner>.Instance.SpawnCar(pos, (MovementStrategy)null, prefabName, moveable, true);

            // Only on-screen cars are tweened; off-screen ones are swapped with no animation.
            if (enemyCars[i].isVisible)
                AnimateReplacement(enemyCars[i].gameobject, newGO);
        }

        // Old cars are kept for 2 s of their 3 s shrink tween before removal.
        yield return new WaitForSeconds(2f);

        for (int i = 0; i < totalEnemycars; i++)
        {
            GameServerProxy.getPoolManager().returnGameObject(enemyCars[i].gameobject);
            // The shrink tween is stopped and the scale reset, so the pooled object is not left at
            // a partial size.
            iTween.Stop(enemyCars[i].gameobject);
            enemyCars[i].gameobject.transform.localScale = Vector3.one;
        }

        TASingleton<TrafficManager>.Instance.haltTraffic = false;
        TASingleton<GeneralCarSpawner>.Instance.StartSpawning();
    }

    private void AnimateReplacement(GameObject oldCar, GameObject newCar)
    {
        // The new car grows from 0.01 to full scale while the old one shrinks to 0.01, both over 3
        // s with the same elastic easing.
        Vector3 tinyScale = new Vector3(0.01f, 0.01f, 0.01f);

        newCar.transform.localScale = tinyScale;
        iTween.ScaleTo(newCar, iTween.Hash("scale", Vector3.one, "time", 3f, "easetype", iTween.EaseType.easeInOutElastic));

        oldCar.transform.localScale = Vector3.one;
        iTween.ScaleTo(oldCar, iTween.Hash("scale", tinyScale, "time", 3f, "easetype", iTween.EaseType.easeInOutElastic));
    }

    private IEnumerator SpawnEffects(int total)
    {
        // Only visible cars get an effect, placed 10 units above them, with a 0.05 s pause after
        // each one.
        for (int i = 0; i < total; i++)
        {
            Vector3 pos = enemyCars[i].gameobject.transform.position;
            if (enemyCars[i].isVisible)
            {
                Utility.NewInstance(screenEffect, pos + Vector3.up * 10f);
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    private int FindEnemyCars(bool excludeLimo)
    {
        int childCount = enemiesParent.transform.childCount;
        int found = 0;

        for (int i = 0; i < childCount; i++)
        {
            GameObject child = enemiesParent.transform.GetChild(i).gameObject;
            // Only active children tagged general_car that are not dead become candidates.
            if (child.tag != "general_car" || !child.activeSelf)
                continue;

            Moveable moveable = child.GetComponent<Moveable>();
            if (moveable.IsDead())
                continue;

            Poolable poolable = child.GetComponent<Poolable>();
            // When excludeLimo is false, limos are collected too, so the reverse swap covers every
            // car.
            if (!excludeLimo || poolable.ItemType != limoPrefabName)
            {
                enemyCars[found].gameobject = poolable.gameObject;
                enemyCars[found].isVisible = Utility.IsVisibleFromMainCamera(poolable.gameObject, 0f);
                found++;
            }

            // Stops once the buffer is full; any remaining children are left as they are.
            if (found == enemyCars.Length)
                break;
        }

        return found;
    }

    public override void DeactivatePowerup()
    {
        effectRunning = false;
        base.DeactivatePowerup();
        activationSound.Play();
        // Unlike activation, the reverse swap is started without waiting for it to finish.
        StartCoroutine(ChangeToNormal());
    }

    public override void PrepareForGame()
    {
        StartCoroutine(WaitForEnemiesFolder());
    }

    /// <summary>
    /// Polls once a second, with the first check after the initial delay, until a GameObject named
    /// ENEMIES exists. It has no time limit.
    /// </summary>
    private IEnumerator WaitForEnemiesFolder()
    {
        while (enemiesParent == null)
        {
            yield return new WaitForSeconds(1f);
            enemiesParent = GameObject.Find("ENEMIES");
        }
    }
}
