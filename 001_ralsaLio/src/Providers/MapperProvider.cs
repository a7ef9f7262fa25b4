using AutoMapper;
using ralsaLio.Api.Models;
using ralsaLio.Models.GlobalDatabase.Tables;
using System.Reflection;

namespace ralsaLio.Providers
{
    public static class MapperProvider
    {
        /// <summary>
        /// Null until Initialize runs, so Initialize must be called before any mapping.
        /// </summary>
        public static IMapper Mapper { get; private set; }

        public static void Initialize()
        {
            Mapper = new MapperConfiguration(configure =>
            {
                // Profiles in this assembly are added first; the explicit map fills MphUser.Id
                // from the DTO's Guid. Only properties are mapped.
                configure.ShouldMapMethod = method => false;
                configure.AddMaps(Assembly.GetAssembly(typeof(MapperProvider)));

                configure.CreateMap<UserInfoDto, MphUser>()
                    .ForMember(d => d.Id, options => options.MapFrom(s => s.Guid));
            }).CreateMapper();
        }
    }
}
