using UnityEngine;

/// <summary>
/// A defender of the minions power-up: a player standing in the ball's way at a spawn point. A
/// ball that hits him is stopped, and the power-up then takes him away.
/// </summary>
public class Defender : MonoBehaviour
{
    // A player's body, standing on the pitch
    private static readonly Vector3 BODY_SIZE = new Vector3(0.7f, 1.9f, 0.5f);

    /// <summary>
    /// Stands the defender at the position (his feet) with a body the ball can hit.
    /// </summary>
    public void Create(Vector3 position, int index)
    {
        transform.position = position;
        // Facing the kicker, like the keeper
        transform.eulerAngles = Vector3.zero;

        BoxCollider body = gameObject.AddComponent<BoxCollider>();
        body.center = new Vector3(0.0f, BODY_SIZE.y * 0.5f, 0.0f);
        body.size = BODY_SIZE;
        body.material = Resources.Load("Standard Assets/Physic Materials/Wood") as PhysicMaterial;

        gameObject.AddComponent<MeshRenderer>();

        Debug.Log("Defender " + index.ToString() + " stands at " + position.ToString());
    }

    /// <summary>
    /// Takes the defender off the pitch.
    /// </summary>
    public void Erase()
    {
        Destroy(gameObject);
    }
}
