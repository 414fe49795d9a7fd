INSERT INTO _Params (Cle, Valeur) VALUES ('GEN', CONVERT(varchar(10), getdate(), 112))
