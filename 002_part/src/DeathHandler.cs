/*
 * Watches for the player falling below BottomOfLevel or being reported dead through OnPlayerDeath.
 * It then pauses the player's controller, spawns the death effect and blinks the renderer. After
 * 1.5 seconds the player returns to ResetPosition, the camera locks on, control resumes and
 * OnResetLevel is broadcast to this object and its children. SetResetPosition lets checkpoints
 * move the respawn spot.
 */
using UnityEngine;

public class DeathHandler : MonoBehaviour {
public GameObject TargetPlayer;
public GameObject DeathEffect;
public float BottomOfLevel = -6.5f;

public Vector3 ResetPosition;
private float animTimer;

private bool isPlayerDeath;
private bool isPlayerReachedBottom;

    void Awake()
    {
        ResetPosition = TargetPlayer.transform.position;
    }
    void Update()
    {
        // isPlayerReachedBottom stops the fall check from firing every frame until the reset
        // clears it.
        if (!isPlayerReachedBottom && TargetPlayer)
        {
            if (TargetPlayer.transform.position.y < BottomOfLevel)
            {
                OnPlayerDeath(TargetPlayer.transform.position + new Vector3(0, 2.5f, 0));
                isPlayerReachedBottom = true;
            }
        }
        if (isPlayerDeath)
        {
            OnDeathAnimation();
        }
    }

    void SetResetPosition(Vector3 pos)
    {
        ResetPosition = pos;
    }

    void OnPlayerDeath(Vector3 deathPosition)
    {
        // isPlayerDeath makes any second death report before the reset do nothing.
        if (TargetPlayer && !isPlayerDeath)
        {
            TargetPlayer.SendMessage("PauseController", true);

            GameObject effect = Instantiate(DeathEffect) as GameObject;
            effect.transform.position = deathPosition + new Vector3(0, 0, -5);
            isPlayerDeath = true;

            Invoke("OnResetPlayerPosition", 1.5f);
        }
    }
    void OnResetPlayerPosition()
    {
        isPlayerDeath = false;
        TargetPlayer.transform.localPosition = ResetPosition;
        isPlayerReachedBottom = false;
        Camera.main.SendMessage("LockOnTarget");
        TargetPlayer.renderer.enabled = true;
        TargetPlayer.SendMessage("PauseController", false);
        gameObject.BroadcastMessage("OnResetLevel", SendMessageOptions.DontRequireReceiver);
    }
    void OnDeathAnimation()
    {
        animTimer += Time.deltaTime;
        if (animTimer > 0.2f)
        {
            // Toggles visibility each time more than 0.2 seconds have built up;
            // OnResetPlayerPosition turns the renderer back on.
            TargetPlayer.renderer.enabled = !TargetPlayer.renderer.enabled;
            animTimer = 0;
        }
    }
}
