/*
 * Builds notification lists for scanned auditorium exams. Each path loads auditorium exam rows,
 * projects them to the domain ScanAuditorium via AutoMapper, and looks up the exam subject in the
 * schedule to get its blank set type. It passes both to the domain notification service, whose
 * items are mapped to contract NotificationItem objects. The single-id overload returns one flat
 * list, while the multi-id overload groups results per auditorium. Missing auditorium data or an
 * unknown subject ends either call with InvalidOperationException.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts.Notifications;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scan.Ef;
using Scheduler.Core.Async;
using Scheduler.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Scan.Domain.Shared.Entities;
using ScanAuditorium = Scan.Domain.Shared.Models.ScanStatistic.ScanAuditorium;
using INotificationService = Scan.Application.Contracts.Services.INotificationService;

namespace Scan.Application.Services
{
    internal class NotificationService : INotificationService
    {
        /// <summary>
        /// Domain-level notification producer, not the contract interface this class implements;
        /// the alias at the top binds the plain name INotificationService to the contract one.
        /// </summary>
        private readonly Domain.Shared.Contracts.Notifications.INotificationService _notificationService;

        private readonly IScheduleManager _scheduleManager;
        private readonly IMapper _mapper;
        private readonly IRepository<ScanDbContext> _repository;

        public NotificationService(
            Domain.Shared.Contracts.Notifications.INotificationService notificationService, 
            IRepository<ScanDbContext> repository,
            IScheduleManager scheduleManager,
            IMapper mapper)
        {
            _notificationService = notificationService;
            _scheduleManager = scheduleManager;
            _mapper = mapper;
            _repository = repository;
        }

        public async Task<List<NotificationItem>> GetNotificationsAsync(int scanAuditoriumExamId)
        {
            var result = await _repository.ExecuteAsync(async ctx =>
            {
                var query = ctx.ScanAuditoriumExams
                    .Include(sae => sae.Auditorium)
                    .Where(sae => sae.Id == scanAuditoriumExamId);

                // ProjectTo maps inside the query, so only the members the ScanAuditorium mapping
                // needs are read; no row for the id throws instead of returning an empty list.
                var scanAuditorium = await _mapper.ProjectTo<ScanAuditorium>(query).FirstOrDefaultAsync();
                if (scanAuditorium == null)
                    throw new InvalidOperationException($"Не удалось получить инфомацию по аудитории.");

                var subject = await FindSubjectAsync(scanAuditorium.SubjectCode);
                if (subject == null)
                    throw new InvalidOperationException($"В расписании отсутствует предмет с кодом {scanAuditorium.SubjectCode}.");

                var items = _notificationService.GetNotifications(scanAuditorium, subject.BlankSetType);
                return _mapper.Map<List<NotificationItem>>(items);
            });

            return result;
        }

        public async Task<List<NotificationList>> GetNotificationsAsync(IEnumerable<int> scanAuditoriumExamIds)
        {
            var result = await _repository.ExecuteAsync(async ctx =>
            {
                var itemsList = new List<NotificationList>();
                var query = ctx.ScanAuditoriumExams
                    .Include(sae => sae.Auditorium)
                    .Where(sae => scanAuditoriumExamIds.Contains(sae.Id));

                // Ids with no matching row are skipped silently; only a result with no rows at all
                // throws.
                var scanAuditoriums = await _mapper.ProjectTo<ScanAuditorium>(query).ToListAsync();
                if (!scanAuditoriums.Any())
                    throw new InvalidOperationException($"Не удалось получить инфомацию по аудитории.");

                // The subject is looked up once, from the first loaded auditorium's code, and its
                // blank set type is then used for every auditorium in the batch.
                var subject = await FindSubjectAsync(scanAuditoriums.First().SubjectCode);
                if (subject == null)
                    throw new InvalidOperationException($"В расписании отсутствует предмет с кодом {scanAuditoriums.First().SubjectCode}.");

                // Output is ordered by auditorium code, and auditoriums with no notifications are
                // left out, so an empty list can come back even when rows were found.
                foreach(var sc in scanAuditoriums.OrderBy(a => a.AuditoriumCode))
                {
                    var items = _notificationService.GetNotifications(sc, subject.BlankSetType);
                    var resutItems = _mapper.Map<List<NotificationItem>>(items);
                    if (resutItems.Any())
                    {
                        var resultItem = new NotificationList
                        {
                            ScanAuditoriumExamId = sc.Id,
                            AuditoriumCode = sc.AuditoriumCode,
                            Items = resutItems,
                        };
                        itemsList.Add(resultItem);
                    }
                }

                return itemsList;
            });

            return result;
        }

        private async Task<Subject?> FindSubjectAsync(int subjectCode)
        {
            // The full subject list is fetched from the schedule manager on every call and
            // searched by code; null means the code is absent.
            var subjects = await _scheduleManager.GetSubjectsAsync();
            return subjects.FirstOrDefault(s => s.SubjectCode == subjectCode);
        }
    }
}
