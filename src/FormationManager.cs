/*
 * Computes where a player of a given role should stand. The vertical coordinate interpolates
 * between a role-specific offset from the own goal and a second point: the ball when defending, or
 * a point short of the enemy goal when attacking. The horizontal coordinate follows the ball, kept
 * inside the field.
 */
using UnityEngine;

public class FormationManager : MonoBehaviour
{
    public Transform ball;
    public Transform goalOwn;
    public Transform goalEnemy;
    public float fieldWidth = 20f;
    public float fieldHeight = 30f;

    public Vector2 GetTargetPosition(OpponentRole role, bool isDefending)
    {
        float yPos;
        if (isDefending)
        {
            switch (role)
            {
                case OpponentRole.Defender:
                    // Example: with the own goal at y=0 and the ball at y=20, a defender gets
                    // Lerp(3, 20, 0.2) = 6.4. Roles further forward start higher up and move more
                    // toward the ball.
                    yPos = Mathf.Lerp(goalOwn.position.y + 3, ball.position.y, 0.2f);
                    break;
                case OpponentRole.Midfielder:
                    yPos = Mathf.Lerp(goalOwn.position.y + 8, ball.position.y, 0.4f);
                    break;
                case OpponentRole.Forward:
                    yPos = Mathf.Lerp(goalOwn.position.y + 12, ball.position.y, 0.6f);
                    break;
                default:
                    yPos = ball.position.y;
                    break;
            }
        }
        else
        {
            switch (role)
            {
                case OpponentRole.Defender:
                    yPos = Mathf.Lerp(goalOwn.position.y + 3, goalEnemy.position.y - 10, 0.3f);
                    break;
                case OpponentRole.Midfielder:
                    yPos = Mathf.Lerp(goalOwn.position.y + 8, goalEnemy.position.y - 5, 0.5f);
                    break;
                case OpponentRole.Forward:
                    yPos = Mathf.Lerp(goalOwn.position.y + 12, goalEnemy.position.y - 2, 0.8f);
                    break;
                default:
                    yPos = ball.position.y;
                    break;
            }
        }

        // With fieldWidth 20, x is clamped to [-8, 8], a 2-unit margin inside each side line.
        return new Vector2(
            Mathf.Clamp(ball.position.x, -fieldWidth / 2 + 2f, fieldWidth / 2 - 2f),
            yPos
        );
    }
}
