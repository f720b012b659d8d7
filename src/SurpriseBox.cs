/*
 * A pooled surprise crate that, when collected, picks a random good or bad powerup, shows its icon
 * at the crate, activates it, and plays the matching sound. The crate is removed at once in
 * interception mode. The crate hides its renderers as it goes back to the pool, and
 * OnResetGameObject shows them again and restores the scale.
 */
using UnityEngine;

public class SurpriseBox : CollectableItem
{
    public bool isBad;

    public GameObject collectionEffect;

    private float scaleSpeed = 0;
    private Vector3 targetScale;

    private GameObject boom;
    private GameObject crate;

    private PUObject surprise;

    private Vector3 originalScale;

    protected override void Awake()
    {
        base.Awake();

        boom = gameObject.FindChild("Boom");
        crate = gameObject.FindChild("Crate");
        // The scale is saved once, so each reuse restores it.
        originalScale = transform.localScale;
    }

    void Start()
    {
    }

    protected override void Update()
    {
        base.Update();
        UpdateItem();

        // border interception mode
        if (TASingleton<WeaponManager>.Instance.isInterceptionMode)
        {
            GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
            return;
        }
    }

    public override void Collect()
    {
        // The powerup has to be picked before EndCollection, which reads its thumbnail and
        // activates it.
        surprise = TASingleton<PUManager>.Instance.RandomizeSurprisePowerup(isBad);

        EndCollection();
    }

    protected override Vector3 GetCollectionTargetPosition()
    {
        return TASingleton<GUIProxy>.Instance.powerupIndicators.transform.position;
    }

    protected override void EndCollection()
    {
        base.EndCollection();
        collecting = false;

        // Renderers are hidden so the crate no longer shows once collected.
        Utility.SetRenderersEnabled(gameObject, false);

        TASingleton<GUIProxy>.Instance.ShowPowerupAward(surprise.thumbnail.spriteName, transform.position);
        GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
        TASingleton<PUManager>.Instance.ActivatePowerup(surprise);

        if (isBad)
        {
            TASingleton<SoundManager>.Instance.PlayBadSurpriseCollectionSound();
        }
        else
        {
            TASingleton<SoundManager>.Instance.PlaySurpriseCollectionSound();
        }
    }

    public override void OnResetGameObject()
    {
        base.OnResetGameObject();
        // The scale and renderers are restored so a reused crate looks as it did when first
        // spawned.
        transform.localScale = originalScale;
        Utility.SetRenderersEnabled(gameObject, true);
    }
}
