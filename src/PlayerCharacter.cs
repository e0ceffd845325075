/*
 * Moves this object from the horizontal and vertical input axes each frame, but only after
 * SetControl(true); otherwise Update leaves it alone.
 */
using UnityEngine;

public class PlayerCharacter : MonoBehaviour
{
    private bool isControlled = false;

    public void SetControl(bool control)
    {
        isControlled = control;
        if (isControlled)
        {
            Debug.Log(name + " ahora está bajo control del jugador.");
        }
        else
        {
            Debug.Log(name + " ahora está controlado por la IA.");
        }
    }

    void Update()
    {
        if (isControlled)
        {
            HandlePlayerInput();
        }
    }

    void HandlePlayerInput()
    {
        float moveX = Input.GetAxis("Horizontal");
        float moveY = Input.GetAxis("Vertical");
        Vector3 move = new Vector3(moveX, moveY, 0);
        // At full axis input of 1 and 60 fps, the object moves 5 × 1/60 ≈ 0.083 units per frame.
        transform.Translate(move * Time.deltaTime * 5f); // Ajusta la velocidad según tu preferencia
    }
}
