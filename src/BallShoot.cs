using System.Collections;           // Importante para las corrutinas
using UnityEngine;
using UnityEngine.Video;            // Para VideoPlayer
using UnityEngine.UI;              // Para Canvas, etc.

public class BallShoot : MonoBehaviour
{
    public Rigidbody2D rb;
    public Animator ballAnimator;
    private PlayerController currentPlayerController;

    [Header("Video Overlay")]
    public GameObject videoPanel;              // Panel que contiene el VideoPlayer
    public VideoPlayer uiVideoPlayer;          // VideoPlayer en tu panel

    [Header("UI a ocultar durante el video")]
    public Canvas scoreCanvas;                 // Ejemplo: Canvas que muestra la puntuación
    public GameObject arrowObject;             // Flecha de apuntado del jugador
    
    [Header("Parámetros de Frenado")]
    [Tooltip("Factor de frenado fuerte cuando el balón alcanza Y = 32.")]
    public float superFrenadoFactor = 0.5f;

    [Header("Deceleración Tiro Normal")]
    [Tooltip("Factor de deceleración para tiro normal.")]
    public float normalDecelerationFactor = 0.9f;
    private bool ballWasMoving = false;
    /// <summary>
    /// Detects a move-then-stop edge. Moving starts above 0.1 and stopping needs 0.05 or less, so
    /// speeds between the two never retrigger. Opponents are reactivated once per stop.
    /// </summary>
    private void Update()
{
    if (rb == null)
        return;

    if (!ballWasMoving)
    {
        if (rb.velocity.magnitude > 0.1f)
            ballWasMoving = true;
    }

    if (ballWasMoving)
    {
        if (rb.velocity.magnitude <= 0.05f)
        {
            ballWasMoving = false;
            if (GameManager.Instance != null)
            {
                GameManager.Instance.ReactivateAllOpponents();
            }
            // Restablecer el parámetro del Animator si es necesario
            if (ballAnimator != null)
            {
                if (ballAnimator.GetBool("isSuperShot"))
                    ballAnimator.SetBool("isSuperShot", false);
            }
        }
    }
}

    private void DebugStep(string message)
    {
        Debug.Log("[DEBUG STEP] " + message);
    }

    public void SetCurrentPlayer(PlayerController pc)
    {
        currentPlayerController = pc;
        Debug.Log("[BallShoot] currentPlayerController asignado a: " + pc.name);
    }

    public IEnumerator ShootSuperTechnique(int techniqueIndex, System.Action onComplete, Vector3 targetPosition)
{
    DebugStep("Iniciando ShootSuperTechnique");
    Debug.Log($"[BallShoot] Técnica índice: {techniqueIndex}, targetPos: {targetPosition}");

    PlayerSuperTechnique pst;
    float effectivePower;
    Vector2 shotDirection;
    Vector3 startPos;
    // On failure onComplete is still invoked, so the caller is never left waiting.
    if (!PrepararDisparo(techniqueIndex, out pst, out effectivePower, targetPosition, out shotDirection, out startPos))
    {
        DebugStep("PrepararDisparo falló");
        onComplete?.Invoke();
        yield break;
    }

    DebugStep("PrepararDisparo completado");
    Debug.Log($"[BallShoot] effectivePower: {effectivePower}, shotDirection (calculado): {shotDirection}");

    // 1. Video de la supertécnica (pausando el juego para todo, excepto la UI)
    // ... tras comprobar que la técnica tiene video y que uiVideoPlayer y videoPanel están asignados:
if (pst.techniqueVideo != null && uiVideoPlayer != null && videoPanel != null)
{
    DebugStep("Video asignado, iniciando reproducción");
    
    // 1. Apagar la UI
    if (scoreCanvas != null) scoreCanvas.enabled = false;
    if (arrowObject != null) arrowObject.SetActive(false);

    // 2. Pausar el juego para todo excepto la UI
    Time.timeScale = 0f;
    GameManager.Instance.FreezePlayers();

    // 3. Activar el panel de video
    videoPanel.SetActive(true);

    // 4. Asignar el clip y reproducirlo
    uiVideoPlayer.clip = pst.techniqueVideo;

    // Waits for preparation to finish before Play.
    if (!uiVideoPlayer.isPrepared)
    {
        uiVideoPlayer.Prepare();
        while (!uiVideoPlayer.isPrepared)
            yield return null;
    }
    uiVideoPlayer.Play();
    DebugStep("Video reproducido: " + pst.techniqueVideo.name);

    // 5. Esperar hasta que termine el video (con Time.timeScale = 0, la corrutina no se interrumpe)
    while (uiVideoPlayer.isPlaying)
        yield return null;
    DebugStep("Video finalizado");
    OpponentAI.ReactivateAllOpponents();
    Debug.Log("[BallShoot] IA rival reactivada tras finalizar vídeo.");

// Desactivar el overlay
videoPanel.SetActive(false);

// Restaurar Canvas y la flecha
if (scoreCanvas != null) scoreCanvas.enabled = true;
if (arrowObject != null) arrowObject.SetActive(true);

// Restaurar Time.timeScale a 1
Time.timeScale = 1f;
DebugStep($"Time.timeScale restaurado a {Time.timeScale}");

GameManager.Instance.ResumePlayers();

DebugStep("Jugadores reanudados tras la supertécnica.");

}
else
{
    // Without a video the shot uses the default normal force, not effectivePower.
    DebugStep("No hay video asignado, usando NormalShot como fallback");
    Ball.Instance.NormalShot(targetPosition);
    onComplete?.Invoke();
    yield break;
}

// 2. Disparo automático con ConfinedShot
Ball.Instance.isInShot = true;
if (currentPlayerController != null) currentPlayerController.ControlBall(false);

DebugStep($"Llamando a ConfinedShot con fuerza efectiva: {effectivePower}");
// ConfinedShot does nothing unless someone still holds the ball.
Ball.Instance.ConfinedShot(targetPosition, effectivePower);
DebugStep("Tiro de supertécnica disparado automáticamente con confinamiento en el área.");

OpponentAI.ReactivateAllOpponents();
Debug.Log("[BallShoot] IA rival reactivada tras el disparo de supertécnica.");

// Reanudar a jugadores
GameManager.Instance.ResumePlayers();


// Notificar completado
onComplete?.Invoke();

    Ball.Instance.ConfinedShot(targetPosition, effectivePower);
    DebugStep("Tiro de supertécnica disparado automáticamente con confinamiento en el área.");

    // En lugar de salir de la coroutine, inicia una nueva para esperar el movimiento del balón y reactivar la IA:
    StartCoroutine(ReactivarIATrasMovimientoDelBalon());

}

    /// <summary>
    /// Fails when there is no current player, the index is past the end of superTechniques, or the
    /// entry or its technique is null. startPos is always the ball's position.
    /// </summary>
    private bool PrepararDisparo(
    int techniqueIndex, 
    out PlayerSuperTechnique pst, 
    out float effectivePower, 
    Vector3 targetPosition,
    out Vector2 shotDirection,
    out Vector3 startPos
)
{
    pst = null;
    effectivePower = 0f;
    shotDirection = Vector2.zero;
    startPos = transform.position;

    if (currentPlayerController == null)
    {
        Debug.LogWarning("[BallShoot] currentPlayerController es nulo.");
        return false;
    }
    PlayerSuperTechnique[] superTechs = currentPlayerController.playerData.superTechniques;
    if (superTechs == null || superTechs.Length <= techniqueIndex)
    {
        Debug.LogWarning("[BallShoot] superTechniques vacías o índice fuera de rango.");
        return false;
    }

    pst = superTechs[techniqueIndex];
    if (pst == null || pst.superTechnique == null)
    {
        Debug.LogWarning("[BallShoot] superTechnique es nula.");
        return false;
    }

    Debug.Log($"[BallShoot] Jugador: {currentPlayerController.name}, Técnica: {pst.superTechnique.techniqueName}");
    
    // Calcular dirección y fuerza
    effectivePower = currentPlayerController.playerData.shot + pst.superTechnique.techniquePower;
    
    // Asegurar Z=0 en targetPosition, y calcular la dirección
        Vector3 t = targetPosition;
    // Z is dropped so the direction stays in the 2D plane.
    t.z = 0f;
    shotDirection = (t - transform.position).normalized;
    
    return true;
}

    /// <summary>
    /// Waits until the ball reaches 0.2 speed or 1.5 s pass, then 1.5 s more, then reactivates
    /// opponents. The timeout covers a shot that never moves.
    /// </summary>
    private IEnumerator ReactivarIATrasMovimientoDelBalon()
{
    Rigidbody2D ballRb = Ball.Instance.GetComponent<Rigidbody2D>();
    
    // Esperar hasta que detectemos movimiento en el balón (o se cumpla un timeout de 1.5 s)
    float tiempoMaximo = 1.5f;
    float timer = 0f;
    while (ballRb.velocity.magnitude < 0.2f && timer < tiempoMaximo)
    {
        timer += Time.deltaTime;
        yield return null;
    }
    
    // Espera adicional para darle tiempo a la jugada
    yield return new WaitForSeconds(1.5f);
    
    OpponentAI.ReactivateAllOpponents();
    Debug.Log("[BallShoot] IA rival reactivada tras detectar movimiento del balón (fallback).");
}
    
    
}
