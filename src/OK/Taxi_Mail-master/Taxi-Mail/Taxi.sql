CREATE TABLE Driver (
    id_Driver int IDENTITY(1,1) PRIMARY KEY,
    Name_Driver nvarchar(50),
    Famili nvarchar(50),
    TypeMachin nvarchar(50),
    ModelMachin nvarchar(50),
    color nvarchar(50),
    Pelak nvarchar(50),
    Comment nvarchar(500),
    pic image
);
