/*
 * Plays a PlayerController as the computer opponent with a three-state machine. In IDLE it waits
 * until it is the CPU's turn, the game awaits input and the white ball is active, then schedules
 * Aim after 5 to 8 seconds. Aim picks the nearest legal ball, aims the white ball so it sends that
 * ball toward a pocket, and reschedules itself until it has aimed four times, then switches to
 * SHOOTING. In SHOOTING, Update raises the cue intensity each frame until it reaches a random
 * target, then releases the shot and goes back to IDLE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CPUController : MonoBehaviour
{
    /// <summary>
    /// Intensity rises by 0.2 per second, so a full 1.0 shot takes 5 seconds to charge.
    /// </summary>
    float cueSpeed = 0.2f;
    CPUState state;
    PlayerController playerController;

    float intensityInput;
    int aimCount;

    void Awake()
    {
        playerController = GetComponent<PlayerController>();
    }

	void Update()
    {
        bool isWhiteBallActive = GameManager.Instance.GetBallByNumber(0).isActive;
        var isCpuTurn = GameManager.Instance.GetCurrentPlayer() == playerController;
        var isGameAtInputPhase = GameManager.Instance.GetGameState().phase == GamePhase.WAIT_PLAYER_INPUT;

        switch (state)
        { 
            case CPUState.IDLE:
                if (isCpuTurn && isGameAtInputPhase && isWhiteBallActive) {
                    state = CPUState.AIMING;
                    Invoke("Aim", UnityEngine.Random.Range(5f, 8f));
                }
                break;

            case CPUState.AIMING:
                // Nothing happens here; aiming moves forward through the Invoke calls to Aim.
                break;

            case CPUState.SHOOTING:
                // A target of 0.6 takes about 3 seconds to reach.
                if (playerController.intensityInput < intensityInput)
                {
                    playerController.SetIntensityInput(playerController.intensityInput + cueSpeed * Time.deltaTime);
                }
                else 
                {
                    playerController.OnEndCueSliderDrag();
                    state = CPUState.IDLE;
                    aimCount = 0;
                }
                break;
        }
	}

    void Aim() {

        List<Ball> collidableBalls = null;

        if (playerController.GetPlayerBallType() != BallType.NONE)
        {
            // Potted balls are left out, as below. A group potted out on a shot that left the type
            // unchanged (a scratch) leaves the 8 as the target.
            collidableBalls = GameManager.Instance.GetBallsByType(playerController.GetPlayerBallType()).FindAll(b => b.isActive);
            // With no active balls of the player's own group left, the eight ball becomes the
            // target.
            if (collidableBalls.Count == 0) collidableBalls = GameManager.Instance.GetBallsByType(BallType.BALL8);
        }
        else
        {
            // Before groups are assigned, any active ball other than the white and the eight is a
            // candidate.
            collidableBalls = GameManager.Instance.GetGameState().balls.FindAll(b => b.isActive && !b.IsWhite() && !b.IsBall8());
        }

        Vector3 whiteBallPos = GameManager.Instance.GetWhiteBallPosition();

        Ball closestBall = null;
        float closestBallDist = Mathf.Infinity;

        // Nearest by straight-line distance from the white ball.
        foreach (var ball in collidableBalls)
        {
            float distMagnitude = (ball.transform.position - whiteBallPos).magnitude;

            if (distMagnitude < closestBallDist)
            {
                closestBall = ball;
                closestBallDist = distMagnitude;
            }
        }
                                                                     
        var allPockets = GameManager.Instance.GetPockets();
        Pocket bestPocketTarget = GetBestPocketTarget(closestBall.transform.position, whiteBallPos, allPockets);

        Vector3 worldPosTarget;
        if (bestPocketTarget)
        {
            worldPosTarget = GetWhiteBallTargetPos(bestPocketTarget, closestBall);
        }
        else
        {
            worldPosTarget = closestBall.transform.position;
        }

        // The z angle in degrees of the direction from the white ball to the target, measured from
        // the world x axis; the input gets up to half a degree of random error.
        float angle = Quaternion.FromToRotation(Vector3.right, worldPosTarget - whiteBallPos).eulerAngles.z;

        playerController.SetRotationInput(angle + UnityEngine.Random.Range(-0.5f, 0.5f));
        
        //Aim a lot before shooting
        if (aimCount > 2)
        {
            intensityInput = UnityEngine.Random.Range(0.2f, 1f);
            playerController.SetIntensityInput(0);
            state = CPUState.SHOOTING;
        }
        else
        {
            aimCount++;
            Invoke("Aim", UnityEngine.Random.Range(1f, 3f));
        }
    }

    /// <summary>
    /// A pocket is accepted when the angle from the ball-to-white direction to the ball-to-pocket
    /// direction lies between 130 and 230 degrees, which puts the pocket roughly behind the ball as
    /// seen from the white. With the white straight left of the ball and a pocket straight right,
    /// the angle is 180. The last pocket that fits wins, and null means none fits.
    /// </summary>
    Pocket GetBestPocketTarget(Vector3 ballPos, Vector3 whiteBallPos, List <Pocket> allPockets) {

        Pocket bestTarget = null;

        allPockets.ForEach(p =>
        {
            var pocketAngle = Quaternion.FromToRotation(whiteBallPos - ballPos, p.transform.position - ballPos).eulerAngles.z;

            if (pocketAngle < 230 && pocketAngle > 130)
            {
                bestTarget = p;
            }
        });

        return bestTarget;
    }

    Vector3 GetWhiteBallTargetPos(Pocket bestTarget, Ball ball) {

        Debug.Log(bestTarget);
        Debug.Log(ball.number);

	    float ballRadius = ball.GetComponent<SphereCollider>().radius * ball.transform.localScale.x;
	    float ballDiameter = 2*ballRadius;

	    Vector3 pocketTransformPos = bestTarget.transform.position;
	    Vector3 ballTransformPos = ball.transform.position;

	    Vector3 distance = ballTransformPos - pocketTransformPos;
	    // Stretches the pocket-to-ball vector by one ball diameter: a ball 1 unit from the pocket
	    // with diameter 0.1 gives a point 1.1 units out on the same line, where the white ball
	    // must hit to drive the ball toward the pocket.
	    Vector3 scaledVec = distance * ((distance.magnitude + ballDiameter)/distance.magnitude);
	    Vector3 whiteTargetPos = scaledVec + pocketTransformPos;

	    return whiteTargetPos;
    }

    void Shoot() {

        // Releases the shot and resets the state machine the same way the end of the SHOOTING
        // branch does.
        playerController.OnEndCueSliderDrag();
        state = CPUState.IDLE;
        aimCount = 0;
    }
}
