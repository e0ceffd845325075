/*
 * Charges a shot while the shoot key is held and fires it on release, but only for the
 * human-controlled player while that player holds the ball. GetShooter is the gate shared by
 * Update and SelectSuperTechnique. SetCurrentPlayer records who took the ball and fills the
 * technique buttons from that player's data. A full bar gives Ball.SuperShot, and anything less
 * gives a NormalShot whose force is interpolated from minShotForce up to the ball's
 * normalShotForce, both aimed at rivalGoal.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChargeBar : MonoBehaviour
{
    [Header("Barra de carga")]
    public Slider chargeSlider;
    public KeyCode shootKey = KeyCode.F;
    [Tooltip("Carga por segundo con un tiro de 50; con más tiro se carga más rápido.")]
    public float chargeSpeed = 0.5f;

    [Header("Tiro")]
    public float minShotForce = 8f;
    [Tooltip("Portería rival. Si no se asigna, se buscará 'Porteria Visitante'.")]
    public Transform rivalGoal;

    [Header("Supertécnicas")]
    public SuperTechniqueButton[] techniqueButtons;

    private GameObject currentPlayer;

    void Start()
    {
        if (rivalGoal == null)
        {
            GameObject goal = GameObject.Find("Porteria Visitante");
            if (goal != null)
            {
                rivalGoal = goal.transform;
            }
            else
            {
                Debug.LogError("No se encontró 'Porteria Visitante'.");
            }
        }
        chargeSlider.value = 0f;
    }

    void Update()
    {
        PlayerController shooter = GetShooter();
        if (shooter == null)
            return;

        // The charge grows by chargeSpeed × shot / 50 per second. With shot 50 and chargeSpeed 0.5
        // that is 0.5 per second, so a bar with maxValue 1 fills in 2 s, and shot 100 halves the
        // time.
        if (Input.GetKey(shootKey))
        {
            // Cuanto más tiro tiene el jugador, más rápido se llena
            chargeSlider.value += chargeSpeed * shooter.playerData.shot / 50f * Time.deltaTime;
        }
        else if (Input.GetKeyUp(shootKey) && chargeSlider.value > 0f)
        {
            // Releasing the key shoots only if some charge built up.
            Shoot(shooter);
        }
    }

    // El jugador que acaba de tomar el balón (puede ser un rival)
    public void SetCurrentPlayer(GameObject player)
    {
        currentPlayer = player;

        PlayerController pc = player.GetComponent<PlayerController>();
        // A player without PlayerController leaves the buttons as they were.
        if (pc == null)
            return;

        // Un botón por cada supertécnica del jugador; el resto se ocultan
        PlayerSuperTechnique[] techniques = pc.playerData.superTechniques;
        for (int i = 0; i < techniqueButtons.Length; i++)
        {
            // A null array or fewer techniques than buttons hides the extra buttons. For example,
            // Gouenji with one technique shows button 0 and hides button 1.
            bool hasTechnique = techniques != null && i < techniques.Length;
            techniqueButtons[i].gameObject.SetActive(hasTechnique);
            if (hasTechnique)
            {
                techniqueButtons[i].SetTechniqueData(techniques[i], i);
            }
        }
    }

    public void SelectSuperTechnique(int index)
    {
        PlayerController shooter = GetShooter();
        if (shooter == null)
        {
            Debug.Log("[ChargeBar] El jugador controlado no tiene el balón: no se lanza la supertécnica.");
            return;
        }

        BallShoot ballShoot = Ball.Instance.GetComponent<BallShoot>();
        // The coroutine runs on the ball's BallShoot and is given a callback that empties the bar.
        ballShoot.StartCoroutine(ballShoot.ShootSuperTechnique(index, () => chargeSlider.value = 0f, rivalGoal.position));
    }

    // El jugador controlado, si es el que tiene el balón
    private PlayerController GetShooter()
    {
        // Comparing with the controlled player keeps a rival or AI teammate that took the ball
        // from using the bar.
        if (currentPlayer == null || currentPlayer != GameManager.Instance.CurrentControlledPlayer)
            return null;

        PlayerController pc = currentPlayer.GetComponent<PlayerController>();
        if (pc == null || !pc.IsControllingBall())
            return null;

        return pc;
    }

    private void Shoot(PlayerController shooter)
    {
        float charge = chargeSlider.value;
        // The player lets go of the ball before the shot is applied.
        shooter.ControlBall(false);

        // Only a bar at maxValue gives the super shot.
        if (charge >= chargeSlider.maxValue)
        {
            Debug.Log("¡Supertiro de " + shooter.name + "!");
            Ball.Instance.SuperShot(rivalGoal.position);
        }
        else
        {
            // For example, half a bar with minShotForce 8 and a normalShotForce of 20 gives 8 +
            // (20 − 8) × 0.5 = 14.
            float force = Mathf.Lerp(minShotForce, Ball.Instance.normalShotForce, charge / chargeSlider.maxValue);
            Debug.Log(shooter.name + " dispara con fuerza " + force);
            Ball.Instance.NormalShot(rivalGoal.position, force);
        }

        chargeSlider.value = 0f;
    }
}
