<%@ Page Language="C#" %>
<script runat="server">
    // An unhandled page exception, reported by the error modules of web.config
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        throw new InvalidOperationException("Example failure of Fail.aspx");
    }
</script>
<!DOCTYPE html>
<html><head><title>Fail</title></head><body>not reached</body></html>
