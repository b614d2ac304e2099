/*
 * Drives the on-screen Frenzy power control from game events. It registers for six event types in
 * Start and drops them all in OnDestroy. At game start it either shuts off the progress bar or
 * lights it in the Frenzy gem colour, and progress events then animate the bar. A touch either
 * picks Frenzy on the loadout screen or asks for activation, and activation turns on the particle
 * systems. Cancel or finish fades those particles out, stops the Frenzy sound and reports that the
 * animations are complete.
 */
using UnityEngine;

public class UIFrenzyPower : MonoBehaviour, ITouchable, GameStartedEventListener, PowerProgressChangedEventListener, PowerActivatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, InitialPowerPresentationEventListener
{
	public UIProgressBar progressBar;
	public ParticleSystem[] activePowerParticleSystems;

	void Start ()
	{
		EventController.register<GameStartedEvent>(this);
		EventController.register<PowerProgressChangedEvent>(this);
		EventController.register<PowerActivatedEvent>(this);
		EventController.register<PowerCancelledEvent>(this);
		EventController.register<PowerFinishedEvent>(this);
		EventController.register<InitialPowerPresentationEvent>(this);
	}
	
	void OnDestroy ()
	{
		EventController.unregisterAll (this);
	}
	
	public void onGameStarted (GameStartedEvent e)
	{
		if (!e.currentBoard.getPowers ().ContainsKey (PowerType.Frenzy)) {
			progressBar.shutoff ();
			progressBar.updateColors ();
		} else {
			progressBar.enableStatusLED ();
			progressBar.color = MainGameScreen.Instance.frontendProperties.colorByGemType (PowerType.Frenzy.gemType());
			progressBar.updateColors ();
		}
	}
	public void onPowerProgressChanged (PowerProgressChangedEvent e)
	{
        // Progress events for other power types are ignored, so only Frenzy progress moves this
        // bar.
        if (e.type == PowerType.Frenzy)
		    progressBar.setProgress (e.newProgress, 1.6f);
	}
	
	public bool onTouchBegin (Vector2 pos)
	{
		if (MainGameScreen.gameState == MainGameScreen.UIGameState.LoadoutSelection) {
			MainGameScreen.Instance.onLoadoutClick (PowerType.Frenzy);
		} else {
			EventController.submitEvent (new ActivatePowerEvent (PowerType.Frenzy));
		}
		// Returns true on every touch, whichever branch ran.
		return true;
	}
	
	public void onTouchMove (Vector2 pos)
	{	
	}
	
	public void onTouchEnd ()
	{
		
	}

	public void onPowerActivated (PowerActivatedEvent e)
	{
		if (e.type != PowerType.Frenzy) {
			return;
		}
		AudioManager.PlaySfx (AudioClips.FrenzyBeingUsed);


		foreach (ParticleSystem system in activePowerParticleSystems) {
			// Both the object and its emission are switched on because reset deactivates the
			// objects when its fade ends.
			system.gameObject.SetActive(true);
			system.enableEmission = true;
		}

	}
	
	public void onPowerCancelled (PowerCancelledEvent e)
	{
		if (e.type != PowerType.Frenzy) {
			return;
		}
		reset ();
	}
	
	public void onPowerFinished (PowerFinishedEvent e)
	{
		if (e.type != PowerType.Frenzy) {
			return;
		}
		reset ();
	}
	
	void reset ()
	{
		// Tweens a value from 1 to 0 over 0.5 seconds. Each update rewrites the alpha of every
		// live particle; for example, f = 0.5 gives (byte)127.5, which is 127.
		LeanTween.value(this.gameObject, 1.0f, 0.0f, 0.5f)
			.setOnUpdate((float f) => {
			foreach(ParticleSystem system in activePowerParticleSystems) {
				// The buffer is sized to the current particle count on every update, so particles
				// spawned during the fade are faded too.
				ParticleSystem.Particle [] particles = new ParticleSystem.Particle[system.particleCount];
				system.GetParticles(particles);
				for (int i = 0; i < particles.Length; i++)
				{
					ParticleSystem.Particle particle = particles[i];
					
					Color32 startColor = particle.color;
					startColor.a = (byte)(f * 255);

					particle.color = startColor;
					particles[i] = particle;
				}
				system.SetParticles(particles, particles.Length);
			}
		}).setOnComplete(() => {
			foreach(ParticleSystem system in activePowerParticleSystems) {
				system.gameObject.SetActive(false);
			}
		});
		
		// The sound stop and the completion event run at once, not after the 0.5-second fade.
		AudioManager.stop (AudioClips.FrenzyBeingUsed);
		
		EventController.submitEvent (new PowerCompletedAnimationsEvent ());
	}

	public void onInitialPowerPresentation(InitialPowerPresentationEvent e){
		if (e.type != PowerType.Frenzy) {
			return;
		}
		progressBar.initialLoadoutShow();
	}

}
