/*
 * Counts time for an Updateable that a GameScene ticks. While playing, each Update raises
 * updateTimerHandler, adds Time.deltaTime, and raises completeTimerHandler once the running total
 * exceeds seconds. A looping timer then restarts from zero, while a one-shot timer stops.
 */
using UnityEngine;
using util;

namespace util{
	public class Timer : Updateable{
		private float secondsPassed;
		private float secondsPassedLastTime;
		private bool isLooping;
		private bool isPlay;
		private float delta0;
		public Timer(float seconds):this(seconds,false,true){
		}
		public Timer(float seconds,bool isLooping):this(seconds,isLooping,true){
		}
		public Timer(float seconds,bool isLooping,bool isPlay){
			this.seconds = seconds;
			this.isLooping = isLooping;
			this.isPlay = isPlay;
		}
		public Timer(float seconds,bool isLooping,bool isPlay,float delta0):this(seconds,isLooping,isPlay){
			this.delta0 = delta0;
		}
		public float seconds{ get; set;}
		public object data{get;set;}
		public event TimerCompleteHandler updateTimerHandler;
		public event TimerCompleteHandler completeTimerHandler;
		
		public void pause(){
			this.isPlay = false;
		}
		
		public void start(){
			this.isPlay = true;
		}
		
		public bool isRuning(){
			return this.isPlay;
		}
		
		public void Dispose(GameScene gameScene){
			gameScene.RemoveUpdateable (this);
			this.isPlay = false;
		}
		void Updateable.Update ()
		{
			// A duration of zero or less makes the timer inert, so it raises neither event.
			if (seconds <= 0) {
				return;
			}
			if (isPlay) {
				if (updateTimerHandler != null) {
					updateTimerHandler();
				}
				
				if (isLooping) {
					this.secondsPassed += Time.deltaTime;
					if (this.secondsPassed > this.seconds) {
						this.secondsPassed = 0f;
						if (completeTimerHandler != null) {
							completeTimerHandler();
						}
					}
					this.secondsPassedLastTime = this.secondsPassed;
				} else {
					this.secondsPassed += Time.deltaTime;
						if (this.secondsPassed > this.seconds) {
						this.isPlay = false;
						if (completeTimerHandler != null) {
							completeTimerHandler();
						}
					}
				}
			}
		}
		
		public void setCompleted(){
			// Pushing the total past seconds makes the next Update while playing fire completion.
			secondsPassed = seconds + 1;
		}
		
		public void reset(){
			// This does not resume play, so a one-shot timer that has finished also needs start().
			secondsPassed = 0;
		}
	}
}
