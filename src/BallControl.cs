/*
 * Splits a ball into smaller balls and drives its show/hide animation from shared game state.
 * ToSmall records a target scale a tenth of child "ball0"'s and, for children "ball1" to "ball4",
 * double ball1's scale and double their positions. It then sets a flag that makes Update apply
 * those targets until a callback handed to Helper.DelayExecution with 0.01f clears it. Update adds
 * this object once to BallManager.Instance.smallBalCount when its own x scale equals 0.125, and
 * OnDestroy removes it under the same test. The Animator gets "show" three seconds after the
 * manager's last tap, or once the game ends while the object is small, and "hide" when neither
 * holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallControl : MonoBehaviour
{
    private Transform bigBall;
    private Vector3 bigBallSize;
    private Vector3 smallBallSize;
    private Dictionary<Transform, Vector3> smallBallPositions;
    private bool toSmall = false;

    private SpriteRenderer bg;
    private Color currentColor;
    private bool lerpColor = false;

    private Animator anim;

    private bool isSmall = false;

    void Awake() {
        anim = gameObject.GetComponent<Animator>();
    }

    public void ToSmall(System.Action<Transform, Color> callback) {
        // Ignored while an earlier split is still being applied.
        if (toSmall) {
            return;
        }
        bigBall = transform.FindChild("ball0");
        // For example, a ball0 scale of 5 gives a target of 0.5.
        bigBallSize = new Vector3(bigBall.localScale.x / 10, bigBall.localScale.y / 10, bigBall.localScale.z / 10);
        Transform smallBall = transform.FindChild("ball1");
        // Every small ball gets this one target scale, taken from ball1.
        smallBallSize = new Vector3(smallBall.localScale.x * 2, smallBall.localScale.y * 2, smallBall.localScale.z * 2);

        smallBallPositions = new Dictionary<Transform, Vector3>();
        for (int i = 1; i < 5; ++i) {
            Transform child = transform.FindChild("ball" + i);
            if (child == null) {
                Debug.LogError("child null ball" + i + " " + transform.name + " " + transform.childCount);
            }
            // The stored position doubles x and y and sets z to 0.
            smallBallPositions.Add(child, new Vector3(child.localPosition.x * 2, child.localPosition.y * 2));
        }

        toSmall = true;
        Helper.DelayExecution(this, 0.01f, () =>
        {
            toSmall = false;
            foreach (KeyValuePair<Transform, Vector3> ballPosition in smallBallPositions)
            {
            }
        });
    }

    void Update()
    {
        if (toSmall) {
            if (bigBall != null) {
                bigBall.localScale = bigBallSize;
                if (Mathf.Abs(bigBall.localScale.x - bigBallSize.x) < 0.3f) {
                    Destroy(bigBall.gameObject);
                }
            }
            foreach (KeyValuePair<Transform, Vector3> ballPosition in smallBallPositions) {
                ballPosition.Key.localScale = smallBallSize;
                ballPosition.Key.localPosition = ballPosition.Value;
            }
        }

        if (transform.localScale.x == 0.125f && !isSmall) {
            // isSmall limits the increment to once per object.
            isSmall = true;
            ++BallManager.Instance.smallBalCount;
        }

        // Requiring LastTimeTap above 0 stops "show" from firing before the first tap.
        if ((BallManager.Instance.LastTimeTap > 0 && Time.time - BallManager.Instance.LastTimeTap >= 3f) || (isSmall && BallManager.Instance.EndGame)) {
            if (!lerpColor) {
                lerpColor = true;
                anim.SetTrigger("show");

            }
        }
        else {
            if (lerpColor) {
                anim.SetTrigger("hide");
                lerpColor = false;
            }
        }
    }

    void OnDestroy() {
        // Uses the same scale test as the increment in Update.
        if (transform.localScale.x == 0.125f) {
            --BallManager.Instance.smallBalCount;
        }
    }
}
