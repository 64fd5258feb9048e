/*
 * Starts a one-shot System.Timers.Timer on construction. Its Elapsed handler runs on a thread-pool
 * thread and sets a flag that callers poll through Elapsed; Reset clears the flag and restarts the
 * same interval.
 */
using System;
using System.Timers;

public class GameTimer {

	private bool elapsed;
	private Timer timer;
	
	public GameTimer(float seconds) {
		Initialize(seconds);
	}
	
	
	public bool Elapsed {
		get { return elapsed; }
	}
	
	private void Initialize(float seconds) {
		elapsed = false;
		timer = new Timer(TimeSpan.FromSeconds(seconds).TotalMilliseconds);
		timer.Elapsed += (source, e) => { elapsed = true; timer.Stop(); };
		// AutoReset false makes the timer fire only once per Start.
		timer.AutoReset = false;
		timer.Start();
	}
	
	public void Reset() {
      	if (timer != null) {
			elapsed = false;
			timer.Stop();
			timer.Start();	
		}
	}
	
	public void Stop() {
		if (timer != null) {
			timer.Stop();
		}
	}
	
	public void Dispose() {
		if (timer != null) {
			timer.Dispose();
			timer = null;
		}
	}
}
