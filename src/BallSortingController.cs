using UnityEngine;

public class BallSortingController : MonoBehaviour
{
    public SpriteRenderer playerRenderer;
    public SpriteRenderer ballRenderer;
    private Rigidbody2D playerRb;

    void Start()
    {
        if (playerRenderer == null || ballRenderer == null)
        {
            Debug.LogError("Por favor, asigna los SpriteRenderers del personaje y el balón.");
        }

        playerRb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if (playerRb == null)
            return;

        // Determina si el personaje sube o baja
        if (playerRb.velocity.y > 0) // el personaje sube
        {
            playerRenderer.sortingOrder = 2;  // El personaje se verá frente al balón
            ballRenderer.sortingOrder = 1;    // El balón estará detrás
        }
        else if (playerRb.velocity.y < 0) // el personaje baja
        {
            playerRenderer.sortingOrder = 1;  // El personaje se verá detrás del balón
            ballRenderer.sortingOrder = 2;    // El balón estará frente al personaje
        }
    }
}
