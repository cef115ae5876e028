namespace Tordara.Utility
{
	using System;
	using System.Timers;

	/// <summary>
	/// Lazy deallocator class which is ready to deallocate resource after some usage together with its owner.
	/// </summary>
	public class LazyDeallocator<T> :
		LazyAllocator<T>
		where T : new()
	{
		/// <summary>
		///	Time interval in millisecond before timer start deallocating against last access time.
		/// </summary>
		protected double _delayInMilliseconds;

		/// <summary>
		///	This timer is disabled until resource is released using ReleaseResource() method.
		/// </summary>
		protected System.Timers.Timer _timer = null;

		protected bool _prepared = false;

		public LazyDeallocator(double delayInMilliseconds)
		{
			_delayInMilliseconds = delayInMilliseconds;
			// The delay must be under 1000 ms: 250 passes, 1000 fails the assertion.
			Assertion.ALWAYS_CONDITION(delayInMilliseconds < 1000, "LazyDeallocator.delayInMilliseconds");
		}

		/// <summary>
		///	Make this class ready (preparation) to dealloc resource together with its owner after some idle time.
		/// </summary>
		public virtual void PrepareResource()
		{
			// PrepareResource and ReleaseResource must alternate; a second PrepareResource without
			// a release breaks this rule.
			Assertion.DEBUG_CONDITION(_prepared == false, "LazyDeallocator.PrepareResource._prepared");
			// Stopping the idle timer first keeps a pending tick from deallocating the resource
			// that is about to be reused.
			lock(_syncObj)
			{
				// Reset timer if any
				ReleaseTimer(_timer);

				// Retain resource if any
				AllocateResource(_resource);

				_prepared = true;
			}
		}

		/// <summary>
		///	Use the resource.
		///	Make sure to call PrepareResource() before and ReleaseResource() after using the resource!
		///	For Example,
		///	lockerInstance.PrepareResource();
		///	MyResource resource = lockerInstance.Use();
		///	resource.doSomething();
		///	lockerInstance.ReleaseResource();
		/// </summary>
		public override T Use()
		{
			// Use is allowed only between PrepareResource and ReleaseResource.
			Assertion.ALWAYS_CONDITION(_prepared == true, "LazyDeallocator.Use", new Exception("Not prepared!"));
			lock (_syncObj)
			{
				AllocateResource(_resource);
				Assertion.ALWAYS_NOTNULL(_prepared, "LazyDeallocator.Use._resource");

				T result = _resource.Use();
				Assertion.ALWAYS_NOTNULL(_prepared, "LazyDeallocator.Use.result");

				return result;
			}
		}

		/// <summary>
		///	You may release the resource which is being used before. Never call this method twice or more.
		///	It throws exception in that case! Call this method after using Use().
		/// </summary>
		public virtual void ReleaseResource()
		{
			Assertion.DEBUG_CONDITION(_prepared == true, "LazyDeallocator.ReleaseResource._prepared");
			Assertion.DEBUG_CONDITION(_timer == null, "LazyDeallocator.ReleaseResource._timer null");

			// The resource stays allocated after release; it is freed only when the delay passes
			// with no PrepareResource in between.
			lock(_syncObj)
			{
				// Enable timer
				_timer = PrepareTimer(_timer, _delayInMilliseconds, true);
				Assertion.ALWAYS_NOTNULL(_timer, "LazyDeallocator.ReleaseResource._timer not null");

				_prepared = false;
			}
		}

		protected virtual System.Timers.Timer PrepareTimer(System.Timers.Timer timer, double delayInMilliseconds, bool startIt)
		{
			// A null timer gets a new one; any other timer is returned unchanged.
			Assertion.DEBUG_CONDITION(timer == null, "LazyDeallocator.PrepareTimer");
			if(timer == null) {
				timer = new System.Timers.Timer(delayInMilliseconds);

				// Prepare the timer event handler
				timer.Elapsed += new ElapsedEventHandler(TimerElapsed);

				// System.Timers.Timer repeats by default, but TimerElapsed releases the timer on
				// its first tick.
				if(startIt)
				{
					timer.Start();
				}
			}
			return timer;
		}

		protected virtual void ReleaseTimer(System.Timers.Timer timer)
		{
			Assertion.DEBUG_CONDITION(timer == _timer, "LazyDeallocator.ReleaseTimer");
			if (timer != null)
			{
				timer.Stop();
				// Removing a new delegate of the same method and target detaches the handler that
				// PrepareTimer added.
				timer.Elapsed -= new ElapsedEventHandler(TimerElapsed);
				timer.Dispose();
				_timer = null;
			}
		}

		protected virtual void TimerElapsed(Object sender, ElapsedEventArgs e)
		{
			Assertion.DEBUG_CONDITION(_prepared == false, "LazyDeallocator.TimerElapsed._prepared");
			lock(_syncObj)
			{
				// A timer reset by PrepareResource meanwhile must not deallocate
				if (sender != _timer)
					return;
				// The timer is released before deallocating, so it cannot fire again for a
				// resource that is already gone.
				ReleaseTimer(_timer);
				DeallocateResource(_provider, _resource);
				_prepared = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					lock (_syncObj)
					{
						// The timer stops before base.Dispose frees the resource, so no later tick
						// can run against a disposed provider.
						ReleaseTimer(_timer);
						Assertion.DEBUG_CONDITION(_timer == null, "LazyDeallocator.Dispose._timer");
					}
				}
			}
			// Frees the resource and the provider under the same lock.
			base.Dispose(disposing);
			_disposed = true;

			if(disposing)
			{
				Assertion.DEBUG_CONDITION(_resource == null, "LazyDeallocator.Dispose._resource");
				Assertion.DEBUG_CONDITION(_provider == null, "LazyDeallocator.Dispose._provider");
			}
			_prepared = false;
		}
	}
}
