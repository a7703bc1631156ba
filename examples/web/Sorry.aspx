<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Sorry</title></head>
<body>
  <h1>Sorry, something went wrong</h1>
  <p>The error has been reported. <a href="Default.aspx">Back to the home page</a></p>
</body>
</html>
