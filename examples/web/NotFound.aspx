<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Not found</title></head>
<body>
  <h1>Page not found</h1>
  <p><a href="Default.aspx">Back to the home page</a></p>
</body>
</html>
