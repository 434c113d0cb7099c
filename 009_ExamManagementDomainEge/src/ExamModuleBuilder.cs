/*
 * Builds the list of exam modules to show for one subject. The subject is looked up by code from
 * ISubjectSource, and its SubjectType picks a fixed set of modules. The ShowCheckEM configuration
 * flag adds extra verification modules on top of that set. Each call returns a new collection,
 * with modules in the order they are added here.
 */
using System;
using System.Linq;
using ExamManagement.Domain.Shared.Enums;
using ExamManagement.Domain.Shared.Models;
using ExamManagement.Domain.Shared.Services;
using Scheduler.Core.Async;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;

namespace ExamManagement.Domain.Ege
{
    public class ExamModuleBuilder : IExamModuleBuilder
    {
        /// <summary>
        /// Supplies the full subject list; each build searches it for the requested code.
        /// </summary>
        private readonly ISubjectSource _subjectSource;
        /// <summary>
        /// Supplies the ShowCheckEM flag that decides whether the verification modules are added.
        /// </summary>
        private readonly IConfigurationService _configurationService;
        public ExamModuleBuilder(ISubjectSource subjectSource, IConfigurationService configurationService)
        {
            _subjectSource = subjectSource;
            _configurationService = configurationService;
        }
        /// <summary>
        /// Returns modules in insertion order, and IsAllowed marks which ones are enabled. For
        /// example, Math with the flag off gives Checklist (allowed), Microphone (not allowed) and
        /// SearchFace (allowed).
        /// </summary>
        public ExamModuleCollection BuildExamModules(int subjectCode)
        {
            // Blocks until the subject list is loaded. First throws InvalidOperationException when
            // no subject has this code, so an unknown code never yields an empty collection.
            var subject = _subjectSource.GetSubjectsAsync().Result.First(s => s.SubjectCode == subjectCode);

            var modules = new ExamModuleCollection();

            // The flag is read once per call, so one build never mixes flag states.
            bool showEMCheckModule = _configurationService.ShowCheckEM;
            switch (subject.SubjectType)
            {
                // Math is the only type that gets the Checklist module and a disabled Microphone
                // entry. With the flag on it has five modules.
                case SubjectType.Math:
                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.Checklist,
                        IsAllowed = true
                    });

                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.Microphone,
                        IsAllowed = false
                    });
                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.SearchFace,
                        IsAllowed = true
                    });

                    // The extra verification modules are appended after the base modules, so they
                    // always come last.
                    if (showEMCheckModule)
                    {
                        modules.Items.Add(new ExamModuleItem
                        {
                            ModuleType = ModuleType.VerificationResult,
                            IsAllowed = true
                        });

                        modules.Items.Add(new ExamModuleItem
                        {
                            ModuleType = ModuleType.DocumentsData,
                            IsAllowed = true
                        });
                    }
                    break;
                // THLanguage lists Eyes as a disabled entry, so the module is present but not
                // allowed. With the flag on, HeadPositionsCheck is added as well, for five
                // modules.
                case SubjectType.THLanguage:
                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.Positions,
                        IsAllowed = true
                    });

                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.Eyes,
                        IsAllowed = false
                    });

                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.SearchFace,
                        IsAllowed = true
                    });

                    if (showEMCheckModule)
                    {
                        modules.Items.Add(new ExamModuleItem
                        {
                            ModuleType = ModuleType.VerificationResult,
                            IsAllowed = true
                        });
                        modules.Items.Add(new ExamModuleItem
                        {
                            ModuleType = ModuleType.HeadPositionsCheck,
                            IsAllowed = true
                        });
                    }
                    break;
                // Every other subject type gets only Positions and SearchFace, plus
                // VerificationResult when the flag is on, so two or three modules.
                default:
                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.Positions,
                        IsAllowed = true
                    });
                    modules.Items.Add(new ExamModuleItem
                    {
                        ModuleType = ModuleType.SearchFace,
                        IsAllowed = true
                    });
                    if (showEMCheckModule)
                    {
                        modules.Items.Add(new ExamModuleItem
                        {
                            ModuleType = ModuleType.VerificationResult,
                            IsAllowed = true
                        });
                    }
                    break;
            }

            return modules;
        }
    }
}
