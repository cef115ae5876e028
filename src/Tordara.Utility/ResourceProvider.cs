/*
 * Resource<T> holds one non-null value. ResourceProvider<T> creates values with the parameterless
 * constructor, and its Deallocate only checks for null, leaving any cleanup to overrides.
 */
namespace Tordara.Utility
{
	public class Resource<T>
	{
		protected T _resource;

		public Resource(T resource)
		{
			Assertion.ALWAYS_NOTNULL(resource, "Resource<T>");
			_resource = resource;
		}

		public virtual T Use()
		{
			Assertion.ALWAYS_NOTNULL(_resource, "Resource<T>.Use");
			return _resource;
		}
	}

	public class ResourceProvider<T>
		where T : new()
	{
		public virtual T Allocate()
		{
			return new T();
		}

		public virtual void Deallocate(T resource)
		{
			Assertion.DEBUG_NOTNULL(resource, "ResourceProvider.Deallocate");
		}
	}
}
