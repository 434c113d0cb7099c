using System.Net;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Domain.Shared.Extensions;
using Kege.Domain.Shared.Models;
using Kim.Extension;
using Kim.Integrations.Enums;
using static Tests.Kege.KegeMaterial;

namespace Tests.Programs;

/// <summary>KegeApi's KIM jobs: the internet package loaded and unloaded, the KIM found and read, answered and protocolled.</summary>
public class KegeKimTests
{
    private const string Api = "/api/KegeKim/";

    [Fact]
    public async Task InternetPackage_IsLoadedAndTheKimFoundReadWithItsPdfAndAttachmentThenUnloaded()
    {
        using var host = KegeApiHost.Start();
        var c = host.Client;
        var id = await ModuleAsync(host.Exam);
        Assert.Equal("false", await c.Call("GET", $"{Api}isKimLoaded?examModuleId={id}"));
        // a page opened from a file sends the origin "null": it is not allowed, and the route still answers
        var fromFile = new HttpRequestMessage(HttpMethod.Get, $"{Api}isKimLoaded?examModuleId={id}") { Headers = { { "Origin", "null" } } };
        Assert.Equal(HttpStatusCode.OK, (await c.SendAsync(fromFile)).StatusCode);
        await c.Call("POST", $"{Api}loadInternetPackage?examModuleId={id}");
        Assert.Equal("true", await c.Call("GET", $"{Api}isKimLoaded?examModuleId={id}"));

        var info = await c.Call<KegeKimInfo>("POST", $"{Api}findKim?examModuleId={id}&regNumber={Br}");
        Assert.Equal((Kim1, 1), (info.KimNumber, info.Variant));
        var structure = await c.Call<KegeKimStructure>("GET", $"{Api}readKim?examModuleId={id}&kimNumber={Kim1}");
        Assert.Equal([AnswerType.Field, AnswerType.Table], structure.Questions.Select(q => q.AnswerProperty.AnswerType));
        Assert.Equal("task1.py", structure.Questions[0].Attachments.Single().FileName);
        var pdf = await c.GetByteArrayAsync($"{Api}getKimPdf?examModuleId={id}&kimNumber={Kim1}&isOvz=true");
        Assert.Contains("Demo KIM 999", PdfText(pdf));
        Assert.NotEqual(pdf, await c.GetByteArrayAsync($"{Api}getKimPdf?examModuleId={id}&kimNumber={Kim1}&isOvz=false"));

        // the attachment is saved into the KIM's folder of the working directory when its hash fits
        var work = (await c.Call<PathResponse>("GET", "/api/KegeWorkingDirectory/createWorkingDirectory")).Path;
        await c.Call("GET", $"{Api}createWorkingDirectory?examModuleId={id}&kimNumber={Kim1}");
        Assert.True(Directory.Exists(Path.Combine(work, Day, $"KEGE_KIM_{Kim1}")));
        var attachment = $"{Api}getKimAttachment?examModuleId={id}&kimNumber={Kim1}&file=a.py&fileName=task1.py&fileHash=";
        await c.Call("GET", attachment + Attachment.GetMd5Hash());
        var saved = Path.Combine(work, Day, $"KEGE_KIM_{Kim1}", $"KIM_{Kim1}_task1.py");
        Assert.Equal(Attachment, await File.ReadAllBytesAsync(saved));
        File.Delete(saved);
        Assert.StartsWith("Хэш файла не соответствует", await c.Fails("GET", attachment + "0"));
        Assert.False(File.Exists(saved));
        Assert.Equal("Вложение не найдено: b.py", await c.Fails("GET", $"{Api}getKimAttachment?examModuleId={id}&kimNumber={Kim1}&file=b.py&fileName=b.py&fileHash="));
        await c.Call("DELETE", $"/api/KegeWorkingDirectory/deleteExamWorkingDirectory?examModuleId={id}", status: HttpStatusCode.NoContent);

        Assert.StartsWith("Введённый номер бланка регистрации не найден", await c.Fails("POST", $"{Api}findKim?examModuleId={id}&regNumber=2000000000039"));
        Assert.StartsWith("Введён некорректный номер", await c.Fails("POST", $"{Api}findKim?examModuleId={id}&regNumber=2000000000016"));
        Assert.Equal("КИМ не загружен", await c.Fails("GET", $"{Api}readKim?examModuleId={id}&kimNumber=0000009"));
        await c.Call("POST", $"{Api}unloadInternetPackage?examModuleId={id}");
        Assert.Equal("false", await c.Call("GET", $"{Api}isKimLoaded?examModuleId={id}"));
        Assert.Equal("КИМ не загружены.", await c.Fails("GET", $"{Api}readKim?examModuleId={id}&kimNumber={Kim1}"));
        Assert.Contains("В оперативной памяти нет документа", await c.Call("GET", $"{Api}getKimPdf?examModuleId={id}&kimNumber={Kim1}&isOvz=true", status: HttpStatusCode.InternalServerError));
    }

    [Fact]
    public async Task LoadInternetPackage_NeedsThePackageAndAnActivatedKey()
    {
        using var host = KegeApiHost.Start();
        await host.Exam.SaveStationAsync();
        var id = await host.Exam.CreateModuleAsync(host.Exam.WritePackage(Subject));
        Assert.Equal("Ключ доступа к ЭМ не активирован.", await host.Client.Fails("POST", $"{Api}loadInternetPackage?examModuleId={id}"));
        Assert.Equal("Интернет-пакет не загружен", await host.Client.Fails("POST", $"{Api}loadInternetPackage?examModuleId={id + 100}"));
        Assert.Equal("КИМ не загружены.", await host.Client.Fails("POST", $"{Api}findKim?examModuleId={id}&regNumber={Br}"));
    }

    [Fact]
    public async Task Answers_AttemptsDatesHashAndProtocol()
    {
        using var host = KegeApiHost.Start();
        var c = host.Client;
        var id = await ModuleAsync(host.Exam);
        await c.Call("POST", $"{Api}loadInternetPackage?examModuleId={id}");
        var info = await c.Call<KegeKimInfo>("POST", $"{Api}findKim?examModuleId={id}&regNumber={Br}");
        var kim = info.KegeKimId;
        var structure = await c.Call<KegeKimStructure>("GET", $"{Api}getKimStructure?kegeKimId={kim}");
        var (field, table) = (structure.Questions[0].Id, structure.Questions[1].Id);
        await c.Call("POST", $"{Api}saveTaskAnswers?kegeTaskId={field}", new[] { new KegeAnswerValue { Value = "42" } });
        await c.Call("PATCH", $"{Api}SetStartDate?kegeKimId={kim}");

        // a saved cell keeps its id and takes the new value; cells not sent again are removed
        await c.Call("POST", $"{Api}saveTaskAnswers?kegeTaskId={table}", new[] { new KegeAnswerValue { Value = "a" }, new KegeAnswerValue { Row = 1, Value = "b" } });
        var cell = (await c.Call<List<KegeTaskStructure>>("GET", $"{Api}getTasksByKimId?kegeKimId={kim}"))[1].AnswerValue[0];
        (cell.Column, cell.Value) = (1, "x");
        await c.Call("POST", $"{Api}saveTaskAnswers?kegeTaskId={table}", new[] { cell });
        var answers = await c.Call<List<KegeTaskStructure>>("GET", $"{Api}getTasksByKimId?kegeKimId={kim}");
        Assert.Equal(("42", "x"), (answers[0].AnswerValue.Single().Value, answers[1].AnswerValue.Single().Value));
        await c.Call("DELETE", $"{Api}deleteTaskAnswers?kegeTaskId={table}", status: HttpStatusCode.NoContent);
        Assert.Empty((await c.Call<List<KegeTaskStructure>>("GET", $"{Api}getTasksByKimId?kegeKimId={kim}"))[1].AnswerValue);
        await c.Call("POST", $"{Api}saveTaskAnswers?kegeTaskId={table}", new[] { new KegeAnswerValue { Column = 1, Value = "x<y" } });

        // the KIM number, then each task's number and answer; table cells column by column
        var hash = (await c.Call<HashResponse>("GET", $"{Api}getAnswersHash?kimId={kim}")).HashValue;
        Assert.Equal(KimHashSumExtensions.GetSha512Hash(Kim1 + "142" + "2" + "2" + "2x<y" + "2"), hash);
        Assert.Equal(kim, (await c.Call<KegeKimInfo>("GET", $"{Api}getLatestKim?examModuleId={id}")).KegeKimId);
        await c.Call("PATCH", $"{Api}SetFinishDate?kegeKimId={kim}");
        var done = await c.Call<KegeKimInfo>("PATCH", $"{Api}setConfirmationDate?kimId={kim}&isAgreed=true");
        Assert.True(done.IsFinished);
        Assert.NotNull(done.AgreementDate);
        Assert.NotNull(done.FinishExamDate);
        Assert.EndsWith("экзамен уже был завершен.", await c.Fails("POST", $"{Api}findKim?examModuleId={id}&regNumber={Br}"));
        Assert.Equal("Нет КЕГЭ для данного модуля", await c.Fails("GET", $"{Api}getLatestKim?examModuleId={id}"));
        Assert.Equal("КИМ не найден.", await c.Fails("GET", $"{Api}getAnswersHash?kimId={Guid.NewGuid()}"));

        var protocol = PdfText(await c.GetByteArrayAsync($"{Api}getKimProtocol?kegeKimId={kim}"));
        Assert.Contains($"Номер КИМ: {Kim1}", protocol);
        Assert.Contains(hash, protocol);
        Assert.Contains("42", protocol);
        Assert.Contains("x<y", protocol);

        // a second participant who never started is an attempt that is cleared
        var other = await c.Call<KegeKimInfo>("POST", $"{Api}findKim?examModuleId={id}&regNumber={Br2}");
        Assert.Equal(other.KegeKimId, (await c.Call<KegeKimInfo>("GET", $"{Api}getLatestKim?examModuleId={id}")).KegeKimId);
        await c.Call("POST", $"{Api}deleteNotStartedAttempts?examModuleId={id}");
        await c.Fails("GET", $"{Api}getLatestKim?examModuleId={id}");
        await c.Call("PATCH", $"{Api}resetExam?examModuleId={id}&regNumber={Br}");
        Assert.NotEqual(kim, (await c.Call<KegeKimInfo>("POST", $"{Api}findKim?examModuleId={id}&regNumber={Br}")).KegeKimId);
        await c.Call("PATCH", $"{Api}clearKegeExamData?examModuleId={id}");
        await c.Fails("GET", $"{Api}getLatestKim?examModuleId={id}");
    }
}
