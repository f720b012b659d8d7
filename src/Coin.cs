/*
 * A collectable coin that, once collected, either shrinks and heads for the GUI coin label or
 * moves to the car, and on arrival plays the coin feedback and returns to the pool. DoFlyToCar is
 * a separate arc flight toward the car that runs as a coroutine started by FlyToCar and finishes
 * with the same EndCollection.
 */
using UnityEngine;
using System.Collections;

public class Coin : CollectableItem
{
    public int coinValue;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void FlyToCar()
    {
        StartCoroutine("DoFlyToCar");
    }

    public IEnumerator DoFlyToCar()
    {
        float duration = 0.7f;
        float maxHeight = 2f;
        float startTime = Time.time;

        float minY = 0f;
        // The arc's peak control height; the flight goes up and back down relative to the straight
        // line to the car.
        float maxY = Utility.RandomNumber(200, 330);

        var initialPosition = transform.position;

        var car = TASingleton<GameStaticConfigurator>.Instance.GetCar().transform;
		while (TASingleton<GameDirector>.Instance.IsInGame())
        {
            var toCar = car.position - initialPosition;
            // Speed equals the current distance, so the flat progress t equals the seconds
            // elapsed, and the flight ends after about 0.97 seconds.
            float flyingSpeed = toCar.magnitude;
            float timeSinceStart = Time.time - startTime;
            var flatPosition = initialPosition + toCar.normalized * (timeSinceStart * flyingSpeed);
            float t = (flatPosition - initialPosition).magnitude / (car.position - initialPosition).magnitude;

            if (t > 0.97f)
            {
                break;
            }

            if (timeSinceStart > 5f)
            {
                break;
            }

            // A quadratic Bézier with control heights minY, maxY and minY; with minY 0 it is
            // 2t(1-t)·maxY, so at t = 0.5 and maxY = 300 the coin is 150 units above the line.
            float ydelta = (1-t) * ((1 - t) * minY + t * maxY) + t * ((1 - t) * maxY + t * minY);
            transform.position = flatPosition + ydelta * Vector3.up;

            yield return null;
        }

        // The coin is collected even when the loop stops because the game is no longer running.
        EndCollection();
        yield return null;
    }

    public override void Collect()
    {
        base.Collect();

        if (collectInGUI)
        {
            gameObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            // Collecting in the GUI lays the coin flat and shrinks it to 0.003 of its scale.
            gameObject.transform.localScale = Vector3.one * 0.003f;
        }
        else 
        {
            // Twice the starting distance as speed makes the move to the car take about half a
            // second, e.g. 10 units at 20 per second.
            collectionSpeed = Vector3.Distance(transform.position, GetCollectionTargetPosition()) * 2;
        }
    }

    protected override Vector3 GetCollectionTargetPosition()
    {
        if (collectInGUI)
        {
            return TASingleton<GUIProxy>.Instance.coinsLabel.transform.position;
        }
        else
        {
            return TASingleton<GameStaticConfigurator>.Instance.GetCar().transform.position;
        }
    }

    protected override void EndCollection()
    {
        // Clearing the flag stops any further movement toward the target before the object goes
        // back to the pool.
        collecting = false;
        
        TASingleton<GUIProxy>.Instance.coinsSprite.animation.Play();
        TASingleton<SoundManager>.Instance.PlayCoinCollectionSound();

        GameServerProxy.getPoolManager().returnGameObject(this.gameObject);

    }

}
