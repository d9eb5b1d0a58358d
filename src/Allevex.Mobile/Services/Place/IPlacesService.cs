/*
 * Declares asynchronous create, list, get, update and delete operations for places within a
 * family. Each call returns an ApiResponse wrapper, and list and get also carry place data in it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Place.Model;

namespace Allevex.Mobile.Services.Place
{
    public interface IPlacesService
    {
        Task<ApiResponse> Create(PlaceModel model);

        Task<ApiResponse> Delete(Guid placeId, Guid familyId, Guid deviceId);

        Task<ApiResponse<IEnumerable<PlaceModel>>> List(Guid familyId);

        Task<ApiResponse<PlaceModel>> Get(Guid placeId, Guid familyId);

        Task<ApiResponse> Update(PlaceModel model);
    }
}
