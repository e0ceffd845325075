/*
 * Keeps the match's one shared score and countdown, and runs what happens after a goal and at full
 * time. Awake keeps the first instance in Instance. Goal callers check and set GoalLocked, then
 * call AddLocalGoal or AddVisitorGoal. These update the score text, freeze players through
 * GameManager and schedule ResetPlayersAfterGoal, which clears GoalLocked. Update counts
 * remainingTime down each frame unless IsGameOver is set; at zero, EndMatch saves a result string
 * to PlayerPrefs and loads the Menu scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance { get; private set; }
    public int localScore = 0;                        // Equipo local (humano)
    public int visitorScore = 0;                      // Equipo visitante (CPU)


    public TextMeshProUGUI localScoreText;
    public TextMeshProUGUI visitorScoreText;
    public TextMeshProUGUI timerText;

    public float matchDuration = 90f;                // 1:30 minutos
    private float remainingTime;

    private float goalMinX = -4f;  // Poste izquierdo
    private float goalMaxX = 4.85f;  // Poste derecho

    private float visitorGoalY = 36.5f;
    private float localGoalY = -36.5f;
    public bool useUnscaledTime = false;
    private bool goalScored = false;

    private Vector3 lastBallPosition;

    private void Awake()
    {
        // The first instance to wake becomes the shared Instance; any later copy destroys its own
        // GameObject and returns before doing anything else.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    // ---------------------------------------------------------
    //                   ESTADO DEL PARTIDO
    // ---------------------------------------------------------
    public bool IsGameOver { get; private set; } = false;

    /// <summary>
    /// Goal triggers set this so further ball contacts are ignored until ResetPlayersAfterGoal sets
    /// it back to false.
    /// </summary>
    public bool GoalLocked { get; set; } = false;

    void Start()
    {
        remainingTime = matchDuration;
        UpdateScoreUI();
        UpdateTimerUI();

        if (Ball.Instance != null)
        {
            lastBallPosition = Ball.Instance.transform.position;
        }
    }

    void Update()
    {
        // En pausa el reloj no corre
        if (IsGameOver) return;

        // Usa tiempo escalado o sin escalar según tu preferencia
        float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        // Iteración del partido
        remainingTime = Mathf.Max(remainingTime - deltaTime, 0f);
        // Because Mathf.Max clamps at 0, this branch runs on the first frame the time runs out,
        // and EndMatch then leaves the scene.
        if (remainingTime <= 0)
        {
            EndMatch();
        }
        UpdateTimerUI();
    }

    // ---------------------------------------------------------
    //                   INTERFAZ DE USUARIO
    // ---------------------------------------------------------
    private void UpdateScoreUI()
    {
        localScoreText.text = localScore.ToString();
        visitorScoreText.text = visitorScore.ToString();
    }

    private void UpdateTimerUI()
    {
        // Example: 75.6 seconds gives floor(1.26)=1 minute and floor(15.6)=15 seconds, shown as
        // "01:15".
        int minutes = Mathf.FloorToInt(remainingTime / 60);
        int seconds = Mathf.FloorToInt(remainingTime % 60);
        timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    // ---------------------------------------------------------
    //                   FIN DEL PARTIDO
    // ---------------------------------------------------------
    private void EndMatch()
    {
        // The saved text puts visitorScore before localScore.
        string result = $"Raimon {visitorScore} - {localScore} Inazuma Japon";
        Debug.Log("Resultado guardado temporalmente: " + result);
        
        // Almacenar el resultado
        PlayerPrefs.SetString("LastMatchResult", result);
        PlayerPrefs.Save();
        
        // Cargar la escena del menú
        SceneManager.LoadScene("Menu");
    }
    

    // ---------------------------------------------------------
    //                   MÉTODOS DE REINICIO Y GOLES
    // ---------------------------------------------------------
    /// <summary>
    /// Reinicia el partido, incluyendo marcador, timer y estado.
    /// </summary>
    public void ResetMatch()
    {
        localScore = 0;
        visitorScore = 0;
        // Only the score, clock and IsGameOver are restored here; GoalLocked and player or ball
        // positions are left as they are.
        remainingTime = matchDuration;
        IsGameOver = false;

        UpdateScoreUI();
        UpdateTimerUI();

        Debug.Log("El partido se ha reiniciado.");
    }
    /// <summary>
    /// Suma un punto a tu equipo (local).
    /// </summary>
    public void AddLocalGoal()
    {
        localScore++;
        UpdateScoreUI();
        Debug.Log("¡Gol del equipo local!");
        HandleGoalScored();
    }

    public void AddVisitorGoal()
    {
        visitorScore++;
        UpdateScoreUI();
        Debug.Log("¡Gol del equipo visitante!");

        HandleGoalScored();
    }

    private void HandleGoalScored()
    {
        GameManager.Instance.FreezeAllPlayers();

        // Players stay frozen for 3 seconds before positions are reset.
        Invoke(nameof(ResetPlayersAfterGoal), 3f);
    }
    public void ResetPlayersAfterGoal()
    {
        GameManager.Instance.ResetAllPlayers();

        // The ball is put back at this fixed centre point before its own state is reset.
        // GoalLocked is cleared last, so a new goal counts only after players and ball are back in
        // place.
        Vector3 ballCenter = new Vector3(0f, 0.81f, 0f);
        if (Ball.Instance != null)
        {
            Ball.Instance.transform.position = ballCenter;
            Ball.Instance.ResetBallState();
        }

        GameManager.Instance.ResumePlayers();

        GoalLocked = false; 
        Debug.Log("[ScoreManager] goalScored reseteado a false.");
    }

    public void PauseMatch()
    {
        Debug.Log("⏸ Partido pausado.");
        // Pausing reuses IsGameOver, which makes Update skip the countdown until ResumeMatch
        // clears it.
        IsGameOver = true;
    }

    public void ResumeMatch()
    {
        Debug.Log("▶ Partido reanudado.");
        IsGameOver = false;
    }


    public void GoalProcessed() {
    }
}
