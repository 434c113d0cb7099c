/*
 * Declares an API controller routed at api/Exam that maps no actions.
 */
using Microsoft.AspNetCore.Mvc;

namespace VoiceApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class ExamController : ControllerBase
{
}
