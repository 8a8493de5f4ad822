using AutoMapper;
using NationalInstruments.PackageManagement.Deployment;
using System.Threading.Tasks;
namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A class that provides operations for mapping objects to and from a T object and a U object.
    /// </summary>
    /// <typeparam name="T">The type of the object that is converted to some kind of U object.</typeparam>
    /// <typeparam name="U">The Type of the object that is convered to the T object.</typeparam>
    internal abstract class MappingService<T, U> : IMappingService<T, U>
        where U : class
    {
        /// <summary>
        /// An instance of the service responsible for handling the mapping of objects between the project and some represenation.
        /// </summary>
        protected readonly IMapper Mapper;

        /// <summary>
        /// Creates a new MappingService with an instance of an IMapper.
        /// </summary>
        /// <param name="mapper">A mapping service to convert data between the metadata persistence models and the metadata objects.</param>
        protected MappingService(IMapper mapper)
        {
            // No null check is made, so a null mapper only fails on the first Map or HydrateAsync
            // call.
            Mapper = mapper;
        }

        /// <summary>
        /// Creates a U object from an object.
        /// </summary>
        /// <param name="model">The object to be mapped to a typed dto.</param>
        /// <returns>The mapped U object.</returns>
        public virtual U Map(T model)
        {
            // AutoMapper resolves the configured T-to-U map at run time, so a missing map throws
            // here rather than at compile time.
            return Mapper.Map<U>(model);
        }

        /// <summary>
        /// Creates an object from the data present within the U object.
        /// </summary>
        /// <param name="dto">The typed object to be hydrated.</param>
        /// <returns>The mapped object.</returns>
        public virtual async Task<IDeserializationResult<T>> HydrateAsync(U dto)
        {
            // The mapping runs synchronously before Task.FromResult wraps it, so a mapping failure
            // is thrown while this method runs and surfaces through the returned task; overrides
            // may do real asynchronous work behind the same signature.
            return await Task.FromResult(
                new DeserializationResult<T>(
                    Mapper.Map<T>(dto), System.Linq.Enumerable.Empty<string>()));
        }
    }
}
