/*
 * Keeps one shared instance that, each frame, lets Tab hand control to the nearest other
 * PlayerCharacter and then centres the camera on whichever character is controlled. Switching
 * turns the previous character off through SetControl(false) before turning the new one on. The
 * camera follow runs after the switch check in the same Update, so it tracks a new target on the
 * frame it is chosen.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController Instance;
    
    public PlayerCharacter currentControlledPlayer;
    public Camera gameCamera;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A later copy destroys its whole GameObject, so Instance keeps pointing at the first
            // one that woke.
            Destroy(gameObject);
        }
    }

    void Update()
    {
        HandlePlayerSwitch();
        UpdateCameraPosition();
    }

    void HandlePlayerSwitch()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            PlayerCharacter[] allPlayers = FindObjectsOfType<PlayerCharacter>();
            PlayerCharacter closestPlayer = null;
            float closestDistance = float.MaxValue;

            foreach (PlayerCharacter player in allPlayers)
            {
                if (player != currentControlledPlayer)
                {
                    // With no current character every distance is 0, and because the test is
                    // strictly less-than, the first candidate in the found array wins; otherwise,
                    // with others at 3 and 1.5 units, the one at 1.5 is chosen.
                    float distance = currentControlledPlayer == null ? 0f : Vector3.Distance(currentControlledPlayer.transform.position, player.transform.position);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestPlayer = player;
                    }
                }
            }

            if (closestPlayer != null)
            {
                SwitchControlTo(closestPlayer);
            }
        }
    }

    public void SwitchControlTo(PlayerCharacter newControlledPlayer)
    {
        if (currentControlledPlayer != null)
        {
            currentControlledPlayer.SetControl(false);
        }
        currentControlledPlayer = newControlledPlayer;
        // The argument must not be null, since SetControl is called on it straight away.
        currentControlledPlayer.SetControl(true);
        Debug.Log("El control se ha cambiado a: " + currentControlledPlayer.name);
    }

    void UpdateCameraPosition()
    {
        if (gameCamera != null && currentControlledPlayer != null)
        {
            Vector3 targetPosition = currentControlledPlayer.transform.position;
            // The camera's own z is kept so it stays at its depth in front of the 2D scene.
            gameCamera.transform.position = new Vector3(targetPosition.x, targetPosition.y, gameCamera.transform.position.z);
        }
    }
}
