/*
 * At start-up on Android devices reporting under 1300 MB of system memory, switches to a lighter
 * mode: a coarser physics step, fewer solver iterations, a cap on the particle step and low-detail
 * vehicles. Each loaded asset scene is then searched for its ScenePerformanceControl, which swaps
 * its objects when the mode is on.
 */
using UnityEngine;
using NeonPlay;
using NeonPlay.AssetManagement;

namespace Game {
public class PerformanceManager : Manager {

	public bool InPerformanceBoostMode{ get; private set; }

	ScenePerformanceControl scenePerformanceControl;

	protected override void OnInitialise(){
		base.OnInitialise ();

		if( Application.platform == RuntimePlatform.Android && SystemInfo.systemMemorySize < 1300 ){
			EnterPerformanceBoostMode();
        }
    }

    public override void OnAssetSceneLoaded(SceneManager.IScene scene, AssetManager.IHandle parentHandle)
    {
        base.OnAssetSceneLoaded(scene, parentHandle);

        foreach (GameObject go in scene.RootGameObjectList)
        {
            scenePerformanceControl = go.GetComponentInChildren<ScenePerformanceControl>();

            if (scenePerformanceControl != null)
                break;
        }

        if (InPerformanceBoostMode)
        {
            scenePerformanceControl.SetToPerformanceBoostMode();
        }
            
    }

    void EnterPerformanceBoostMode(){
		InPerformanceBoostMode = true;

		// A step of 0.04 seconds gives 25 physics steps per second.
		Time.fixedDeltaTime = 0.04f;
		Time.maximumParticleDeltaTime = 0.1f;
		Physics.defaultSolverIterations = 3;

		VehiclePoolManagerGame vehiclePoolManagerGame = Initialiser.AcquireManager<VehiclePoolManagerGame>();

		vehiclePoolManagerGame.SetUseLowDetailVehicles ();
	}
}
}
