using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.Engine.Models.Dtos;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Abstract a mapping service. This service is a object that provide a way to convert an internal Dto data to a domaine Model.
    /// Mechanism of selection need to be provided by the aggregate service to avoid to freeze the way we select this translation object.
    /// The serialization service is the one that select the mapping service in the current platform and return the interface.
    /// </summary>
    /// <typeparam name="T">Model of an object</typeparam>
    /// <typeparam name="U">Dto implementation</typeparam>
    internal interface IMappingService<T, U>
        where U : class
    {
        /// <summary>
        /// Provide a way to map a Dto to a Model.
        /// </summary>
        /// <param name="model">Model of an object</param>
        /// <returns></returns>
        U Map(T model);

        /// <summary>
        /// Provide a way to de-serialize a Dto to a Model.
        /// </summary>
        /// <param name="dto">Dto to hydrate</param>
        /// <returns></returns>
        Task<IDeserializationResult<T>> HydrateAsync(U dto);
    }

    internal interface ISolutionMappingService : IMappingService<ISolution, SolutionDto>
    {
    }
}
