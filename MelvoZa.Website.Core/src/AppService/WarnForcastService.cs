using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.IAppService.Model;
using MelvoZa.Package.ElasticSearch;
using MelvoZa.Services;

namespace MelvoZa.AppService
{
    /// <summary>
    /// The warning forecasts, kept in MariaDB; they watch the devops Elasticsearch ("ElasticSearch:DevopsUrl").
    /// </summary>
    public class WarnForcastService
    {
        private static readonly DataProviderBase<DmsWarnForcastDataEntity> provider = new DataProviderBase<DmsWarnForcastDataEntity>();

        /// <summary>
        /// A page of the forecasts, newest first: {total, rows}.
        /// </summary>
        public Dictionary<string, object> GetPage(Page page)
        {
            var all = provider.Select().OrderByDescending(w => w.CreateTime).ToList();
            var rows = all.Skip((Math.Max(page.page, 1) - 1) * page.rows).Take(page.rows).Select(w => MetaDataManagement.Copy<WarnForcastDto>(w)).ToList();
            return new Dictionary<string, object> { { "total", all.Count }, { "rows", rows } };
        }

        public LogicResultDto WarnDisable(WarnDisableDto dto)
        {
            DmsWarnForcastDataEntity entity = provider.SelectByPrimaryKeys(dto.Id ?? string.Empty);
            if (entity == null)
            {
                return Refuse("not found");
            }
            entity.Enable = dto.Enable;
            provider.Update(entity);
            return new LogicResultDto();
        }

        public LogicResultDto DeleteWarnForcast(WarnDisableDto dto)
        {
            return provider.DeleteByPrimaryKeys(dto.Id ?? string.Empty) == 1 ? new LogicResultDto() : Refuse("not found");
        }

        /// <summary>
        /// Adds a forecast with a name, enabled.
        /// </summary>
        public LogicResultDto AddWarnForcast(WarnForcastDto dto)
        {
            if (string.IsNullOrWhiteSpace(dto?.Name))
            {
                return Refuse("name is empty");
            }
            var entity = MetaDataManagement.Copy<DmsWarnForcastDataEntity>(dto);
            entity.Id = Guid.NewGuid().ToString();
            entity.Enable = true;
            entity.CreateTime = DateTime.Now;
            provider.Insert(entity);
            return new LogicResultDto { message = entity.Id };
        }

        public LogicResultDto UpdateWarnForcast(WarnForcastDto dto)
        {
            DmsWarnForcastDataEntity entity = provider.SelectByPrimaryKeys(dto?.Id ?? string.Empty);
            if (entity == null || string.IsNullOrWhiteSpace(dto.Name))
            {
                return Refuse(entity == null ? "not found" : "name is empty");
            }
            entity.Name = dto.Name;
            entity.Content = dto.Content;
            entity.Enable = dto.Enable;
            provider.Update(entity);
            return new LogicResultDto();
        }

        /// <summary>
        /// Whether the devops Elasticsearch is set and answers.
        /// </summary>
        public bool IsConnectKibana()
        {
            ESClient client = ESClientProvider.GetESDevopsClient();
            return client != null && client.ClusterHealth();
        }

        private static LogicResultDto Refuse(string message)
        {
            return new LogicResultDto { result = 1, message = message };
        }
    }
}
