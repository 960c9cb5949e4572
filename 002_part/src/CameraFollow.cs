/*
 * Moves this object horizontally toward a target each LateUpdate. It leads the target by an offset
 * in the direction the target last moved, and the goal is clamped between MinX and MaxX. The step
 * per frame is capped by a speed taken from the target's own horizontal speed; that speed is
 * multiplied by twenty while isLockOnTarget is set, and the flag clears once the camera reaches
 * its goal. Each registered layer is then shifted by the camera's actual step times its ratio.
 * SetFollowTarget must run first so that prevPosition holds the target's last position.
 */
using UnityEngine;
using System.Collections;


public class CameraFollow : MonoBehaviour {
/* Camera Script */
public GameObject FollowTarget;
public float MinY = 4.0f;
public float MaxY = 14.0f;
public float MinX;
public float MaxX = 100.0f;
public int InitZoom = 2;
public float FollowSpeed = 100.0f;
public float FollowOffset = 100.0f;

private Vector3 prevPosition;
private float offset;

public bool isLockOnTarget;
public bool isEditor;
Hashtable Layers = new Hashtable();

    void Start()
    {
        if (!isEditor)
        {
            // The orthographic size halves with each zoom level: with InitZoom 2 and a
            // 600-pixel-high screen it is 600 * 0.25 = 150.
            Camera.main.orthographicSize = Screen.height * Mathf.Pow(0.5f, InitZoom);
        }
    }

void SetFollowTarget(GameObject target)
{
    FollowTarget = target;
    prevPosition = FollowTarget.transform.position;
}

void RemoveFollowTarget()
{
    FollowTarget = null;
}

public void AddScrollingLayers(GameObject layer, float speed)
{
    Layers[layer] = speed;
}

public void ClearLayers()
{
    Layers = new Hashtable();
}

void LateUpdate()
    {
    if (FollowTarget == null)
        {
        return;
        }

    // Gives the target's horizontal speed in units per second. When the target stands still,
    // offset keeps its last sign and FollowSpeed is used as the cap instead.
    float speed = (FollowTarget.transform.position.x - prevPosition.x)/Time.deltaTime;
    prevPosition = FollowTarget.transform.position;

    Vector3 offsetVector = Vector3.zero;
    float newFollowSpeed = Mathf.Abs(speed)*2;
    if(isLockOnTarget)
    {
        newFollowSpeed *= 20;
    }
    else if(speed > 0)
    {
        offset = FollowOffset;
    }
    else if(speed < 0)
    {
        offset = -FollowOffset;
    }
    else
    {
        newFollowSpeed = FollowSpeed;
    }
    Vector3 pos = gameObject.transform.position;
    Vector3 sourcePos = FollowTarget.transform.position;

    float newX = sourcePos.x + offset;
    if (newX < MinX)
    {
        newX = MinX;
    }
    else if (newX > MaxX)
    {
        newX = MaxX;
    }
    // After the branches below, offsetVector.x holds the distance the camera really moved this
    // frame, and the layer loop reuses that value.
    offsetVector.x = newX - pos.x;
    float step = newFollowSpeed * Time.deltaTime;

    if(offsetVector.x > 0)
    {
        if(offsetVector.x >= step)
        {
            pos.x += step;
            offsetVector.x = step;
        }
        else
        {
            pos.x = newX;
            isLockOnTarget = false;
        }
    }
    else if(offsetVector.x < 0)
    {
        if(offsetVector.x <= -step)
        {
            pos.x -= step;
            offsetVector.x = -step;
        }
        else
        {
            pos.x = newX;
            isLockOnTarget = false;
        }
    }
    else
    {
        pos.x = newX;
        isLockOnTarget = false;
    }
    gameObject.transform.position = pos;

    if (Layers != null)
    {
        foreach (GameObject layer in Layers.Keys)
        {
            float ratio = (float)Layers[layer];
            Vector3 newLayerPos = layer.transform.position;
            newLayerPos.x += offsetVector.x * ratio;
            layer.transform.position = newLayerPos;
        }
    }

    }

void LockOnTarget()
{
    isLockOnTarget = true;
}
}
