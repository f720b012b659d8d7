/*
 * A selectable site card that reports a localized name for its route and slides itself to a local
 * position. MoveTo snaps when speed is 0 or less; otherwise it stores a target, and Update moves
 * toward it at speed units per second once the end-of-frame coroutine sets moving, stopping when
 * the position matches exactly.
 */
using UnityEngine;
using System.Collections;

public class SiteItem : SelectableItem {
    public RouteEnum routeType;

    private Vector3 targetPosition;
    private bool moving;
    private float speed;

    private float visualWidth;

    void Awake() {
        moving = false;
        // The FrameInner child's local x scale, read once; SiteSelection uses it to space the
        // cards.
        visualWidth = this.gameObject.FindChild("FrameInner").transform.localScale.x;
    }

    public override string GetDisplayName() {
        SiteDef siteDef = SiteCacheManager.Instance.FindSiteByRoute(routeType);
        // Falls back to the raw enum name when no site definition matches the route.
        return siteDef != null ? Localization.Localize(siteDef.displayNameKey) : routeType.ToString();
    }

    public float GetVisualWidth() {
        return visualWidth;
    }

    void Update() {
      if (moving) {
        if (transform.localPosition == targetPosition) {
          moving = false;
        } else {
          transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, Time.deltaTime * speed);
        }
      }
    }

    public void MoveTo(Vector3 targetPosition, float speed) {
      if (speed > 0) {
        this.targetPosition = targetPosition;
        StartCoroutine(StartMovingOnNextFrame());
        this.speed = speed;
      } else {
        transform.localPosition = targetPosition;
      }
    }

    IEnumerator StartMovingOnNextFrame() {
      yield return new WaitForEndOfFrame();
      moving = true;
    }
}
