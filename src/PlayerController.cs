using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController : MonoBehaviour
{
    // Todos los jugadores locales de la escena (la IA rival los recorre)
    public static List<PlayerController> allPlayers = new List<PlayerController>();

    [Header("Datos del jugador (ScriptableObject)")]
    public PlayerData playerData;

    [Header("Control del balón")]
    public Vector3 ballControlOffset = new Vector3(0f, 0.3f, 0f);
    [SerializeField] private float controlRange = 1f;

    [Header("Pase")]
    public KeyCode passKey = KeyCode.R;

    private Rigidbody2D rb;
    private Vector3 startPosition;
    private Vector2 moveInput;
    private bool isControlled;
    private bool isFrozen;
    private bool isImmobilized;
    private bool hasBall;

    // Distancia a la que el balón pasa a este jugador al tocarlo
    public float ControlRange
    {
        get { return controlRange; }
    }

    public Vector2 CurrentMoveDirection
    {
        get { return moveInput; }
    }

    // Mientras tanto tampoco lo mueve su IA
    public bool IsFrozenOrImmobilized
    {
        get { return isFrozen || isImmobilized; }
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        startPosition = transform.position;
        allPlayers.Add(this);
    }

    private void OnDestroy()
    {
        allPlayers.Remove(this);
    }

    private void Update()
    {
        moveInput = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

        if (isControlled && IsControllingBall() && !IsFrozenOrImmobilized && Input.GetKeyDown(passKey))
        {
            PassToNearestTeammate();
        }
    }

    private void FixedUpdate()
    {
        if (!isControlled || IsFrozenOrImmobilized)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        rb.velocity = moveInput * playerData.speed;
    }

    private void LateUpdate()
    {
        // El balón va pegado al jugador mientras lo controla
        if (IsControllingBall())
        {
            Ball.Instance.transform.position = transform.position + ballControlOffset;
        }
    }

    private void PassToNearestTeammate()
    {
        PlayerController receiver = null;
        float minDistance = float.MaxValue;
        foreach (PlayerController teammate in allPlayers)
        {
            if (teammate == this || !teammate.CompareTag(tag))
                continue;

            float distance = Vector2.Distance(transform.position, teammate.transform.position);
            if (distance < minDistance)
            {
                minDistance = distance;
                receiver = teammate;
            }
        }

        if (receiver == null)
            return;

        // Suelta el balón antes de pasarlo
        ControlBall(false);
        Ball.Instance.PassBall(this, receiver);

        PlayerPass playerPass = GetComponent<PlayerPass>();
        if (playerPass != null)
        {
            playerPass.TriggerPassAnimation();
        }
        Debug.Log(name + " pasa el balón a " + receiver.name);
    }

    public void ControlBall(bool control)
    {
        hasBall = control;
    }

    // Lo tiene mientras nadie se lo haya quitado
    public bool IsControllingBall()
    {
        return hasBall && Ball.Instance.lastPlayer == transform;
    }

    // GameManager lo llama al dar o quitar el control humano a este jugador
    public void SetControlActive(bool active)
    {
        isControlled = active;
        if (!active)
        {
            rb.velocity = Vector2.zero;
        }
    }

    public void EnableControl(bool enable)
    {
        if (enable)
            UnfreezePlayer();
        else
            FreezePlayer();
    }

    public void FreezePlayer()
    {
        isFrozen = true;
        rb.velocity = Vector2.zero;
    }

    public void UnfreezePlayer()
    {
        isFrozen = false;
    }

    public void Immobilize(float duration)
    {
        // La nueva inmovilización sustituye a la que quedara en curso
        StopAllCoroutines();
        StartCoroutine(ImmobilizeCoroutine(duration));
    }

    private IEnumerator ImmobilizeCoroutine(float duration)
    {
        isImmobilized = true;
        rb.velocity = Vector2.zero;
        Debug.Log(name + " queda inmovilizado " + duration + " s.");

        yield return new WaitForSeconds(duration);

        isImmobilized = false;
    }

    // Tras un gol: vuelve a su posición inicial, quieto y sin balón
    public void ResetPosition()
    {
        transform.position = startPosition;
        rb.velocity = Vector2.zero;
        hasBall = false;
    }
}
