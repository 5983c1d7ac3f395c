/*
 * Shows a running car's current lap time on a seven-digit neon display of minutes, seconds and
 * milliseconds. Entering the trigger with a matching player collider subscribes Ticker to
 * TickingMachine.OneFifthSecTick, and each tick converts car.CurrentLapTime into digits. Exit by
 * the same car, or destroying the object, unsubscribes it. FloatToNeonDigits swaps emission
 * textures only on digits whose value changed.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using SGP;

[RequireComponent(typeof(Collider))]
public class NeonClockController : MonoBehaviour
{
	[SerializeField]
	MeshRenderer[] segments;
	[SerializeField]
	MeshRenderer comas;
	[SerializeField]
	Texture[] digitsTextures;
	
	[SerializeField]
	string carColliderName = "caroseria";
	/// <summary>
	/// Seven slots in the order minute tens, minute ones, second tens, second ones, then three
	/// millisecond digits; each value indexes digitsTextures.
	/// </summary>
	int[] digits;
	/// <summary>
	/// Values last painted per slot, compared against digits so unchanged segments keep their
	/// material.
	/// </summary>
	int[] lastDigits;

	CarController car = null;
	bool isCarIn;
	GameState gameState;
	/// <summary>
	/// CarID of the car that entered, so an exit by another car's collider cannot end the display.
	/// </summary>
	int CarInsideID;
	
	private void Start()
    {
        isCarIn = false;
        digits = new int[7];
        lastDigits = new int[7];
		// Paints every slot with texture 0 and keeps lastDigits at 0 to match, so a later
		// FloatToNeonDigits(0) repaints nothing.
		for (int i = 0; i < 7; i++)
        {
            lastDigits[i] = 0;
            SetDigit(0, i);
        }
    }

    private void OnDestroy()
    {
        TickingMachine.OneFifthSecTick -= Ticker;
    }

    private void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
    }

    void Ticker(float deltaTime)
    {
        if (isCarIn)
        {
            FloatToNeonDigits(car.CurrentLapTime);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // Only one car is tracked at a time; a second car entering while isCarIn is true is
        // ignored.
        if (!isCarIn && col.CompareTag("Player") && col.gameObject.name== carColliderName)
        {
            TickingMachine.OneFifthSecTick += Ticker;
            FloatToNeonDigits(0);
            car = col.GetComponent<ICollider>().Car;
            isCarIn = true;
            CarInsideID = car.CarID;
        }
    }
    private void OnTriggerExit(Collider col)
    {
        if (isCarIn && col.CompareTag("Player") && col.gameObject.name == carColliderName)
        {
            ICollider Icol = col.GetComponent<ICollider>();
            // Only the car recorded on entry stops the display; other cars leaving the trigger are
            // ignored.
            if (CarInsideID == Icol.Car.CarID)
            {
                isCarIn = false;
                car = null;
                TickingMachine.OneFifthSecTick -= Ticker;
            }
        }
    }

    void SetDigit(int digit, int pos)
    {
        if (segments[pos] != null)
        {
            segments[pos].material.SetTexture("_EmissionMap", digitsTextures[digit]);
        }
    }

    public void FloatToNeonDigits(float toConvert)
    {
        
            // Example, 83.5 s: minutes floor(1.39)=1 gives 0,1; 83%60=23 gives 2,3; 83500%1000=500
            // gives 5,0,0.
            digits[0] = (Mathf.FloorToInt(toConvert / 60)) / 10;
            digits[1] = (Mathf.FloorToInt(toConvert / 60)) % 10;
            digits[2] = (Mathf.FloorToInt(toConvert) % 60) / 10;
            digits[3] = (Mathf.FloorToInt(toConvert) % 60) % 10;
            digits[4] = (Mathf.FloorToInt(1000 * toConvert % 1000)) / 100;
            digits[5] = (Mathf.FloorToInt(1000 * toConvert % 1000)) % 100 / 10;
            digits[6] = (Mathf.FloorToInt(1000 * toConvert % 1000)) % 100 % 10;
        

        // Walks from the last millisecond digit towards minutes and repaints only the digits that
        // changed.
        for (int i = 6; i >= 0; i--)
        {
            if (digits[i] != lastDigits[i])
            {
                SetDigit(digits[i], i);
                lastDigits[i] = digits[i];
                if (i == 3)
                {
                    // Flips the separator renderer each time the seconds ones digit changes, so it
                    // blinks once per second of lap time.
                    comas.enabled = !comas.enabled;
                }
            }
            else
            {
                continue;
            }
        }
    }

}
