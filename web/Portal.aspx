<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <title>Portal</title>
    <link href="Styles/styles.css" rel="stylesheet" type="text/css" />
</head>
<body>
    <p class="oColor">The site is not open at the moment. Please come back later.</p>
</body>
</html>
