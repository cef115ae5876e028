/*
 * Wraps a single T value that is created on the first Use and kept until Dispose. The constructor
 * gets a ResourceProvider from the overridable PrepareProvider. Use, under _syncObj, calls
 * AllocateResource, which wraps provider.Allocate() in a Resource<T> only while _resource is null,
 * and then returns that value. Dispose(true) returns the value through DeallocateResource and then
 * disposes the provider if it implements IDisposable.
 */
namespace Tordara.Utility
{
	using System;

	/// <summary>
	/// Lazy allocator class which is ready to allowcate resource that is not well-prepared.
	/// </summary>
	public class LazyAllocator<T> :
		IDisposable
		where T : new()
	{
		protected bool
		_disposed = false;

		protected object
		_syncObj = new object();

		protected ResourceProvider<T>
		_provider = null;

		protected Resource<T>
		_resource = null;


		public LazyAllocator()
		{
			// PrepareProvider is virtual and runs inside the base constructor, so an override runs
			// before any derived constructor body has set its fields.
			_provider = PrepareProvider();
			Assertion.ALWAYS_NOTNULL(_provider, "LazyAllocator._provider");
		}

		public virtual T Use()
		{
			T result;
			lock(_syncObj)
			{
				AllocateResource(_resource);
				Assertion.ALWAYS_NOTNULL(_resource, "LazyAllocator.Use._resource");

				result = _resource.Use();
			}

			Assertion.ALWAYS_NOTNULL(_resource, "LazyAllocator.Use.result<T>");
			return result;
		}

		protected virtual ResourceProvider<T> PrepareProvider(){
			return new ResourceProvider<T>();
		}

		protected virtual void AllocateResource(Resource<T> resource)
		{
			if (resource == null)
			{
				// The parameter is only a copy of the reference, so storing into _resource below
				// is what lets later calls skip allocation.
				resource = new Resource<T>(_provider.Allocate());
				Assertion.ALWAYS_NOTNULL(resource, "LazyAllocator.AllocateResource.resource");
				_resource = resource;
			}
		}

		protected virtual void DeallocateResource(ResourceProvider<T> provider, Resource<T> resource)
		{
			Assertion.DEBUG_CONDITION(
				((provider != null) && (resource != null)) ||
				((provider == null) && (resource == null)),
				"LazyAllocator.DeallocateResource");

			// If only one of the two is null, debug builds throw at the check above, while release
			// builds skip deallocation.
			if(provider != null && resource != null)
			{
				provider.Deallocate(resource.Use());
				_resource = null;
			}
		}

		protected virtual void DeallocateProvider(ResourceProvider<T> provider)
		{
			Assertion.DEBUG_NOTNULL(provider, "LazyAllocator.DeallocateProvider");
			IDisposable disposable = provider as IDisposable;
			if(disposable != null)
			{
				disposable.Dispose();
			}
			provider = null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					lock(_syncObj)
					{
						DeallocateResource(_provider, _resource);
						DeallocateProvider(_provider);
					}
				}

				_disposed = true;
			}
		}
	}
}
