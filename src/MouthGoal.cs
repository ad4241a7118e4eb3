/*
 * Feeds the face when a scoring-layer object enters this trigger, then hands it to GameManager and
 * destroys it.
 */
using UnityEngine;

namespace Game
{
public class MouthGoal : MonoBehaviour
{
    [SerializeField] private LayerMask _scoreMask;
    [SerializeField] private FaceController faceController;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if ((1 << other.gameObject.layer & _scoreMask) != 0)
        {
            faceController.Eat(25);
            GameManager.Singleton.SacrificeLamb(other.gameObject);
            Destroy(other.gameObject);
        }
    }
}
}
